using System;
using System.Collections.Generic;

namespace BrivaTia
{
  /// <summary>
  /// The opened loudspeaker libraries of a MultipleLoudspeakerCollectionSerializer.
  /// </summary>
  public class ProjectList : List<Workspace>
  {
    public ProjectList()
    {
    }

    // returns the position of the library with the given label (its file name) or -1
    public int FindByLabel(string label)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i].Label == label)
        {
          return i;
        }
      }
      return -1;
    }

    // returns the position of the library with the given library index or -1
    public int FindByIndex(int index)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i].Index == index)
        {
          return i;
        }
      }
      return -1;
    }
  }
}
