namespace BrivaTia
{
  /// <summary>
  /// Loads a preset file (".xglc"): one array configuration record (TrackSequence) in the
  /// library's own record framing.
  /// </summary>
  public static class ResolutionHelper
  {
    /// <summary>
    /// message1 tells why the file could not be read, message2 why its content could not be
    /// used; both end with a line break and are empty on success. The configuration is checked
    /// against the library by SpeakerArray3.ValidateConfiguration, not here.
    /// </summary>
    public static bool TryResolve(string path, SpeakerItem item, out string message1, out string message2, out TrackSequence sequence)
    {
      message1 = "";
      message2 = "";
      sequence = null;
      byte[] data;
      if (!FileStore2.TryReadAllBytes(path, out data) || data == null || data.Length == 0)
      {
        message1 = "The file could not be read." + System.Environment.NewLine;
        return false;
      }
      ByteBuffer buffer = new ByteBuffer(true);
      buffer.Load(data);
      TrackSequence loaded = new TrackSequence();
      if (loaded.Process(buffer) != 0)
      {
        message2 = "The file does not hold a valid configuration." + System.Environment.NewLine;
        return false;
      }
      sequence = loaded;
      return true;
    }
  }
}
