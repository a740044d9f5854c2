/*
 * Loads and saves a specification stored as three files that share a base name: an spk header, an
 * lob file of boxes and a phs file of phases. TryLoad needs the first two and treats phases as
 * optional, falling back to 21 blank entries. TrySave writes the three in the same order.
 */
namespace BrivaTia
{
	public class SpecFile
	{
		public static bool TryLoad(string path, out SpecFile file, out string error)
		{
			error = "";
			file = new SpecFile();
			// The out values are set before any early return, so a failed load still gives a
			// usable empty SpecFile and an error string.
			if (!FileStore2.FileExists(path))
			{
				return false;
			}
			MotionClip header;
			if (!SpkFile.TryRead(path, out header, out error))
			{
				return false;
			}
			// ChangeExtension replaces only the extension, so each later call on the reassigned
			// path still points at the same base name.
			path = FileStore2.ChangeExtension(path, "lob");
			PatchData[] boxes;
			if (FileStore2.FileExists(path))
			{
				if (!LobFile.TryRead(path, out boxes, out error))
				{
					return false;
				}
			}
			else
			{
				// A missing lob file fails the load with error still empty.
				return false;
			}
			PatchData[] phases = null;
			path = FileStore2.ChangeExtension(path, "phs");
			if (FileStore2.FileExists(path))
			{
				string phaseError = "";
				if (!PhsFile.TryRead(path, out phases, out phaseError))
				{
					phases = null;
				}
			}
			// Phases are null here when the phs file is missing or unreadable; in both cases its
			// read error is dropped and the load still succeeds.
			if (phases == null)
			{
				phases = new PatchData[21];
				for (var i = 0; i < 21; i++)
				{
					phases[i] = new PatchData();
				}
			}
			file.header = header;
			file.boxes = boxes;
			file.phases = phases;
			return true;
		}

		/// <summary>
		/// Stops at the first failed write; files written before it stay on disk.
		/// </summary>
		public static bool TrySave(string path, SpecFile file, out string error)
		{
			error = "";
			if (!SpkFile.TryWrite(path, file.Header, false, out error))
			{
				return false;
			}
			path = FileStore2.ChangeExtension(path, "lob");
			if (!LobFile.TryWrite(path, file.Boxes, false, out error))
			{
				return false;
			}
			path = FileStore2.ChangeExtension(path, "phs");
			if (!PhsFile.TryWrite(path, file.Phases, false, out error))
			{
				return false;
			}
			return true;
		}

		public SpecFile()
		{
			this.header = new MotionClip();
			this.boxes = new PatchData[21];
			this.phases = new PatchData[21];
			for (var i = 0; i < 21; i++)
			{
				this.boxes[i] = new PatchData();
				this.phases[i] = new PatchData();
			}
		}

		private MotionClip header;

		private PatchData[] boxes;

		private PatchData[] phases;

		public MotionClip Header
		{
			get
			{
				return this.header;
			}
		}

		public PatchData[] Boxes
		{
			get
			{
				return this.boxes;
			}
		}

		public PatchData[] Phases
		{
			get
			{
				return this.phases;
			}
		}

		/// <summary>
		/// Loads one file and saves it under another name, ignoring both results and error strings.
		/// </summary>
		public static void RunSample()
		{
			var text = "U:/EASE40Data/lr14-oc.spk";
			SpecFile file;
			string str;
			TryLoad(text, out file, out str);
			TrySave("C:\\Test.spk", file, out str);
		}
	}
}
