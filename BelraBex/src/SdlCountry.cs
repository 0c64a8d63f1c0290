/*
 * GarletorCountry carries only a name; SdlCountry adds an id and a code.
 */
using System;

namespace BelraBex
{
    public class GarletorCountry
    {
        public string Name { get; set; }
    }

    public class SdlCountry : GarletorCountry
    {
        public int ID { get; set; }
        public string Code { get; set; }
    }
}
