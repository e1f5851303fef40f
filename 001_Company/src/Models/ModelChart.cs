using System;

namespace Company.Models
{
    /// <summary>
    /// One bar of a chart
    /// </summary>
    public class ModelChart
    {
        public int pindex;
        public String xValue;
        public decimal yValue;
    }
}
