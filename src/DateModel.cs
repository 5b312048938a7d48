/*
 * Pairs one timestamp with one numeric value.
 */
using System;

namespace Belsavia
{
    public class DateModel
    {
        public DateTime DateTime { get; set; }
        public double Value { get; set; }
    }
}
