using System;
using System.Globalization;

namespace SoldeFen
{
    public static class Utils
    {
        /// <summary>
        /// The whole part in full with thousands separators while it has at most digits digits;
        /// a longer one is divided by 1000 until it fits and gets MetricNumber.Metric's prefix,
        /// e.g. 1234567 with 4 digits gives "1,234K".
        /// </summary>
        public static string ToMetricPrefixString(this double value, int digits = 18)
        {
            double whole = Math.Truncate(value);
            double limit = Math.Pow(10, digits);
            int prefix = 0;
            while (Math.Abs(whole) >= limit && prefix < MetricNumber.Metric.Length)
            {
                value /= 1000;
                whole = Math.Truncate(value);
                prefix++;
            }

            string text = whole.ToString("N0", CultureInfo.InvariantCulture);
            return prefix == 0 ? text : text + MetricNumber.Metric[prefix - 1];
        }

        /// <summary>
        /// Shuffles the array in place.
        /// </summary>
        public static void RandomizeBuiltinArray<T>(T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = array[i];
                array[i] = array[j];
                array[j] = temp;
            }
        }
    }
}
