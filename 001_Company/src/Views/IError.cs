/*
 * Lets a view be told, through one flag, whether an error state holds.
 */
using System.Windows.Controls;

namespace Company.Views
{
    public interface IError
    {
        void setError(bool error);
    }
}
