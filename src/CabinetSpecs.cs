using System;

namespace BrivaTia
{
    /// <summary>
    /// Cabinet details of a balloon, kept as entered text: height, width, depth, volume,
    /// cabinet (enclosure type) and weight.
    /// </summary>
    public class CabinetSpecs
    {
        public string Height = "";
        public string Width = "";
        public string Depth = "";
        public string Volume = "";
        public string Cabinet = "";
        public string Weight = "";
    }
}
