#region INCLUDES
#endregion

#region DEFINES
#endregion

namespace BrivaTia
{
	public partial class HybridStore: IArchive
	{
		/// <summary>
		/// Load fills memory from the existing file at construction; Create starts with an empty
		/// memory store.
		/// </summary>
		public enum StoreMode
		{
			Load =0,
			Create
		}

		private FileStore fileStore;
		private MemoryStore memoryStore;

		/// <summary>
		/// The memory store is built before the file store so that Load can hand the file contents
		/// straight into it.
		/// </summary>
		public HybridStore(string fileName, StoreMode mode, bool fileOption)
		{
			// create a memory storage class
			this.memoryStore= new MemoryStore();
			// create a filestorage class
			this.fileStore= new FileStore(fileName, mode, fileOption);
			// check if we have to load the file if it exists
			if (mode== StoreMode.Load)
			{
				// load the data into memory
				this.memoryStore.ImportBytes(this.fileStore.GetMemoryData());
			}
		}

		/// <summary> Writes the memory dictionary to file. </summary>
		public void Flush()
		{
			// write the data back to the file
			this.fileStore.SaveMemoryData(this.memoryStore.ExportBytes());
		}
	}
}
