/*
 * Reads and writes frame lists with their names by delegating to FrameListFile with format number
 * 2 and the label "hn". Save supplies a SPHERE frame as the default record. ConvertShoebox reloads
 * one fixed file and saves it beside the original with an underscore appended.
 */
using System.Collections.Generic;
namespace BrivaTia {
    public class FhnFile {
        public const string Extension = "fhn";
        public static bool TryLoad(string path, out List<FrameRecord> frames, out string[] names, out string message) {
            return FrameListFile.TryLoadList(path,2, out frames, out names, out message);
        }
        public static void Save(string path, List<FrameRecord> frames, string[] names) {
            var defaultFrame = new FrameRecord(){Name="SPHERE",Type="SPHERE"};
            FrameListFile.SaveList(path,2, frames, names,"hn", defaultFrame);
        }
        public static void ConvertShoebox() {
            var path = "u:/EASE40Data/Shoe40b/shoebox.fhn";
            List<FrameRecord> frames;
            string[] names;
            string message;
            if (TryLoad(path, out frames, out names, out message) == false) return;
            Save(path + "_", frames, names);
        }
        public FhnFile() {
        }
    }
}
