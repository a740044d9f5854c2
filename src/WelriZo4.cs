using System;
using System.Collections.Generic;

namespace BrivaTia
{
  public class MultipleLoudspeakerCollectionSerializer
  {
    #region constants

    private const string S4_LOUDSPEAKER_FILENAME = ".gll";
    private const int MAX_NUMBER = 10000;

    #endregion

    #region fields

    private ProjectList m_lc;
    private Workspace m_loudspeaker;

    #endregion

    #region public methods

    public MultipleLoudspeakerCollectionSerializer()
    {
      m_lc = new ProjectList();
    }

    public ProjectList Projects
    {
      get { return m_lc; }
    }

    public Workspace ActiveProject
    {
      get { return m_loudspeaker; }
    }

    #endregion

    #region private methods

    // combines library index and channel id into one id
    private bool Get_copy_file_index(int index_id, int loudspeaker_id, out int copy_file_index)
    {
      // Ids pack the library index and the channel id as index*1000 + channel. Example: library 3,
      // channel 7 gives 3007. Channel ids from 1000 upward run into the next library index.
      copy_file_index = 1000 * index_id + loudspeaker_id;
      return true;
    }

    // splits an id into library index and channel id
    private bool Get_ids(int copy_file_index, out int index_id, out int loudspeaker_id)
    {
      // Inverse of Get_copy_file_index for non-negative ids: 3007 gives library 3, channel 7. A
      // negative id such as -1 gives a negative channel.
      int rest = copy_file_index % 1000;
      loudspeaker_id = rest;
      index_id = (copy_file_index - loudspeaker_id) / 1000;
      return true;
    }

    #endregion

    // adds the loudspeaker library into the collection m_lc and returns the 
    // id of a newly added channel or -1 on failure
    // the extension .gll is added if the filename doesn't end with it
    public int OpenProject(string filename)
    {
      bool has_extension = filename.EndsWith(S4_LOUDSPEAKER_FILENAME, StringComparison.OrdinalIgnoreCase);
      return LoadProject(filename, has_extension);
    }

    // has_extension = false: the extension .gll is appended to the filename
    // a library that is already present is not loaded again, a new channel 
    // is added to it instead
    public int LoadProject(string filename, bool has_extension)
    {
      if (!has_extension)
      {
        filename = filename + S4_LOUDSPEAKER_FILENAME;
      }
      int count = m_lc.Count;
      // Once MAX_NUMBER libraries are loaded, every load fails, even for a library that is already
      // present.
      if (count == MAX_NUMBER)
      {
        return -1;
      }
      // Libraries are matched by their file name label, with the extension already added, so the
      // same file opens once and only gets another channel.
      int found_index = m_lc.FindByLabel(filename);
      if (found_index < 0)
      {
        int free_index;
        // Picks the lowest unused library index from 1 upward. Index 0 is never assigned.
        for (free_index = 1; free_index <= MAX_NUMBER; free_index++)
        {
          if (m_lc.FindByIndex(free_index) == -1)
          {
            break;
          }
        }
        Workspace item = new Workspace();
        item.Index = free_index;
        item.Label = filename;
        // A library that fails to open is not added to the collection.
        if (item.Open(filename) < 0)
        {
          return -1;
        }
        m_lc.Add(item);
        found_index = m_lc.Count - 1;
      }
      int loudspeaker_id = m_lc[found_index].AddItem();
      if (loudspeaker_id < 0)
      {
        return -1;
      }
      int result;
      if (!Get_copy_file_index(m_lc[found_index].Index, loudspeaker_id, out result))
      {
        return -1;
      }
      return result;
    }

    // looks up the library and the channel for the given id
    // returns true on success 
    public bool TryGetChannel(int copy_file_index, out Workspace project, out LoudspeakerChannel channel)
    {
        project = null;
        channel = null;

        int index_id;
        int loudspeaker_id;
        bool flag = Get_ids(copy_file_index, out index_id, out loudspeaker_id);
        
        if (!flag)
        {
            return false;
        }
        int found_index = m_lc.FindByIndex(index_id);
        if (found_index < 0)
        {
            return false;
        }

        project = m_lc[found_index];
        int found_index2 = project.Items.IndexOfId(loudspeaker_id);
        
        if (found_index2 < 0)
        {
            return false;
        }
        
        channel = project.Items[found_index2];
        return true;
    }

    // selects the channel with the given id and makes its library the active one
    // returns 0 on success and -1 otherwise
    public int SelectProject(int copy_file_index)
    {
      int index_id;
      int loudspeaker_id;
      bool flag = Get_ids(copy_file_index, out index_id, out loudspeaker_id);
      if (!flag)
      {
        return -1;
      }
      // Library indices above MAX_NUMBER are rejected before the lookup.
      if (index_id > MAX_NUMBER)
      {
        return -1;
      }
      int found_index = m_lc.FindByIndex(index_id);
      if (found_index == -1)
      {
        return -1;
      }
      if (m_lc[found_index].Select(loudspeaker_id) == -1)
      {
        return -1;
      }
      m_loudspeaker = m_lc[found_index];
      return 0;
    }

    // removes the selected channel of the active library, the library itself 
    // is removed when it has no channels left
    public int CloseProject()
    {
      if (m_loudspeaker == null)
      {
        return -1;
      }
      int found_index = m_lc.FindByIndex(m_loudspeaker.Index);
      if (found_index == -1)
      {
        return -1;
      }
      // Only the selected channel is removed; the library is dropped once it has no channels left,
      // and no library stays active.
      m_lc[found_index].RemoveSelected();
      if (m_lc[found_index].Items.Count == 0)
      {
        m_lc.RemoveAt(found_index);
      }
      m_loudspeaker = null;
      return 0;
    }

    // read a loudspeaker library, select its channel and close it again
    public static void OpenReferenceProject()
    {
      MultipleLoudspeakerCollectionSerializer lcs = new MultipleLoudspeakerCollectionSerializer();
      string filename1 = "U:/EASE SpeakerLab/Reference Projects/2Way-LR.gll";
      int id = lcs.OpenProject(filename1);
      lcs.SelectProject(id);
      lcs.CloseProject();
    }
  }

  public class ChannelList : List<LoudspeakerChannel>
  {
    public ChannelList()
    {
    }

    // returns the position of the channel with the given id or -1 if it is not found
    public int IndexOfId(int id)
    {
      for (int i = 0; i < Count; i++)
      {
        if (id == this[i].Id)
        {
          return i;
        }
      }
      return -1;
    }
  }

  public class FilterGroupList : CopyableList<SettingsEntry>
  {
    public FilterGroupList Clone()
    {
      FilterGroupList result = new FilterGroupList();
      CopyTo(result);
      return result;
    }

    public FilterGroupList()
    {
    }
  }

  public class ChildList : ItemCollection<Bone>
  {
    public ChildList Clone()
    {
      ChildList result = new ChildList();
      CopyTo(result);
      return result;
    }

    public ChildList()
    {
    }
  }
}
