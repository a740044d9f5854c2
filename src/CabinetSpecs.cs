using System;

namespace BrivaTia
{
    /// <summary>
    /// Cabinet details of a balloon, kept as entered text: a height, b width, c depth, d volume,
    /// e cabinet (enclosure type) and f weight.
    /// </summary>
    public class CabinetSpecs
    {
        public string a = "";
        public string b = "";
        public string c = "";
        public string d = "";
        public string e = "";
        public string f = "";
    }
}
