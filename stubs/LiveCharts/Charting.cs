// Stand-in for the LiveCharts types that Belsavia uses: a list of chart points and the mapper
// that tells a chart which member of a point is X and which is Y.
using System;
using System.Collections.Generic;

namespace LiveCharts
{
    public class ChartValues<T> : List<T>
    {
    }

    /// <summary>
    /// Keeps the mapper registered for each point type.
    /// </summary>
    public static class Charting
    {
        private static readonly Dictionary<Type, object> mappers = new Dictionary<Type, object>();

        public static void For<T>(object mapper)
        {
            mappers[typeof(T)] = mapper;
        }
    }
}

namespace LiveCharts.Configurations
{
    public class CartesianMapper<T>
    {
        public Func<T, double> XFunction { get; private set; }
        public Func<T, double> YFunction { get; private set; }

        public CartesianMapper<T> X(Func<T, double> x)
        {
            XFunction = x;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> y)
        {
            YFunction = y;
            return this;
        }
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }
}
