using System;

namespace BrivaTia
{
    /// <summary>
    /// Cabinet details of a balloon, kept as entered text: a height, b width, c depth, d volume,
    /// e cabinet (enclosure type) and f weight.
    /// </summary>
    public class lf
    {
        public string a = "";
        public string b = "";
        public string c = "";
        public string d = "";
        public string e = "";
        public string f = "";

        public lf Clone()
        {
            lf copy = new lf();
            copy.a = this.a;
            copy.b = this.b;
            copy.c = this.c;
            copy.d = this.d;
            copy.e = this.e;
            copy.f = this.f;
            return copy;
        }
    }
}
