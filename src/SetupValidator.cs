/*
 * Checks a SpeakerItem's Set before use, loading referenced files into it and cross-checking names
 * between its lists. Each of the five file methods walks one list and passes each stored path
 * through FileStore2.m with FileStore2.c(fileName). It then reads the file and writes the loaded
 * content back onto the entry, so a successful run changes the item. ValidateAll needs no file
 * name and checks that names used by box types, connectors, limits, warnings and presets exist in
 * other lists of the Specification. Every method stops at the first problem, appends one message
 * to errors and returns Failure; the warnings argument is never written.
 */
using System;

namespace BrivaTia
{
  public class SetupValidator
  {
    /// <summary>
    /// Success is 0 and Failure is -1; callers compare against Failure to stop early.
    /// </summary>
    public enum ValidationResult
    {
      Success = 0,
      Failure = -1
    }

    private SpeakerItem item;

    /// <summary>
    /// Callers outside the class must use the constructor that takes a SpeakerItem.
    /// </summary>
    private SetupValidator()
    {
    }

    public SetupValidator(SpeakerItem speakerItem)
    {
      this.item = speakerItem;
    }

    /// <summary>
    /// Checks exactly the first two Frames entries, so Frames needs at least two. An empty path is
    /// skipped. Otherwise the lower-cased extension must be png, gif or jpg (Logo.JPG passes), and
    /// the file's bytes are stored in that frame's Data. Messages number the logos from 1.
    /// </summary>
    public ValidationResult ValidateLogos(string fileName, ref string warnings, ref string errors)
    {
      for (int index = 0; index <= 1; index++)
      {
        string path = this.item.Set.Frames[index].Text;
        if (path != "")
        {
          path = FileStore2.m(path, FileStore2.c(fileName));
          string extension = FileStore2.GetExtension(path, false).ToLower();
          if (extension == "png" || extension == "gif" || extension == "jpg")
          {
            byte[] data = null;
            if (FileStore2.TryReadAllBytes(path, out data))
              this.item.Set.Frames[index].Data = data;
            else
            {
              errors = errors + "Logo #" + Convert.ToString(index + 1) + " : " + PathDisplay.a(path) + " could not be read" + Environment.NewLine;
              return ValidationResult.Failure;
            }
          }
          else
          {
            errors = errors + "Logo #" + Convert.ToString(index + 1) + " : " + PathDisplay.a(path) + " is not a valid graphics file: Use png, gif or jpg" + Environment.NewLine;
            return ValidationResult.Failure;
          }
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Unlike logos, an empty path here is an error. The literal &lt;SPHERE&gt; is accepted without
    /// loading anything. Any other path must end in gss, case-insensitively, and be readable by
    /// GssFile.TryRead, whose result becomes the entry's Balloon.
    /// </summary>
    public ValidationResult ValidateSources(string fileName, ref string warnings, ref string errors)
    {
      for (int index = 0; index < this.item.Set.Sources.Count; index++)
      {
        string path = this.item.Set.Sources[index].FilePath;
        if (path == "")
        {
          errors = errors + "Source Definition " + this.item.Set.Sources[index].Name + " : file not specified" + Environment.NewLine;
          return ValidationResult.Failure;
        }
        if (path != "<SPHERE>")
        {
          path = FileStore2.m(path, FileStore2.c(fileName));
          // failed is cleared only when both the suffix check and the read succeed, so a wrong
          // suffix and an unreadable file produce the same message.
          bool failed = true;
          ArrayFile2 source;
          if (path.ToLower().EndsWith("gss") && GssFile.TryRead(path, out source))
          {
            this.item.Set.Sources[index].Balloon = source;
            failed = false;
          }
          if (failed)
          {
            errors = errors + "Source Definition " + this.item.Set.Sources[index].Name + " : " + PathDisplay.a(path) + " could not be read" + Environment.NewLine;
            return ValidationResult.Failure;
          }
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Walks AdditionalDataFiles, each of which needs a non-empty path ending in xglc.
    /// ResolutionHelper.TryResolve must produce a TrackSequence, and a new SpeakerArray3 must
    /// accept it for this item. Either failure appends its messages after a blank line.
    /// </summary>
    public ValidationResult ValidatePresets(string fileName, ref string warnings, ref string errors)
    {
      for (int index = 0; index < this.item.Set.AdditionalDataFiles.Count; index++)
      {
        string path = this.item.Set.AdditionalDataFiles[index].FilePath;
        if (path == "")
        {
          errors = errors + "Preset " + this.item.Set.AdditionalDataFiles[index].Name + " : file not specified" + Environment.NewLine;
          return ValidationResult.Failure;
        }
        path = FileStore2.m(path, FileStore2.c(fileName));
        TrackSequence sequence = null;
        if (!path.ToLower().EndsWith("xglc"))
        {
          errors = errors + "Preset " + this.item.Set.AdditionalDataFiles[index].Name + " : " + PathDisplay.a(path) + " could not be read" + Environment.NewLine;
          return ValidationResult.Failure;
        }
        string message1 = "";
        string message2 = "";
        if (!ResolutionHelper.TryResolve(path, this.item, out message1, out message2, out sequence))
        {
          errors = errors + "Preset " + this.item.Set.AdditionalDataFiles[index].Name + " : " + PathDisplay.a(path) + " could not be included: " + Environment.NewLine + Environment.NewLine + message1 + message2;
          return ValidationResult.Failure;
        }
        SpeakerArray3 array = new SpeakerArray3();
        string message = "";
        if (!array.ValidateConfiguration(this.item, sequence, out message))
        {
          errors = errors + "Preset " + this.item.Set.AdditionalDataFiles[index].Name + " : " + PathDisplay.a(path) + " could not be included: " + Environment.NewLine + Environment.NewLine + message;
          return ValidationResult.Failure;
        }
        // Configuration is set only after both checks pass; entries before a failing one keep the
        // sequence already assigned to them.
        this.item.Set.AdditionalDataFiles[index].Configuration = sequence;
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Walks AuthorizationFiles and skips entries with an empty path. For a readable file, its
    /// bytes and the result of FileStore2.g for its path are stored back on the entry. Messages
    /// call these Additional Data Files.
    /// </summary>
    public ValidationResult ValidateAdditionalData(string fileName, ref string warnings, ref string errors)
    {
      for (int index = 0; index < this.item.Set.AuthorizationFiles.Count; index++)
      {
        string path = this.item.Set.AuthorizationFiles[index].d;
        if (path != "")
        {
          path = FileStore2.m(path, FileStore2.c(fileName));
          byte[] data = null;
          if (FileStore2.TryReadAllBytes(path, out data))
          {
            this.item.Set.AuthorizationFiles[index].c = data;
            this.item.Set.AuthorizationFiles[index].b = FileStore2.g(path);
          }
          else
          {
            errors = errors + "Additional Data File #" + Convert.ToString(index + 1) + " : " + PathDisplay.a(path) + " could not be read" + Environment.NewLine;
            return ValidationResult.Failure;
          }
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Walks FrameSetups, skipping empty paths and storing each readable file's bytes in Data;
    /// messages call these Authorization Files.
    /// </summary>
    public ValidationResult ValidateAuthorizations(string fileName, ref string warnings, ref string errors)
    {
      for (int index = 0; index < this.item.Set.FrameSetups.Count; index++)
      {
        string path = this.item.Set.FrameSetups[index].Text;
        if (path != "")
        {
          path = FileStore2.m(path, FileStore2.c(fileName));
          byte[] data = null;
          if (FileStore2.TryReadAllBytes(path, out data))
            this.item.Set.FrameSetups[index].Data = data;
          else
          {
            errors = errors + "Authorization File #" + Convert.ToString(index + 1) + " : " + PathDisplay.a(path) + " could not be read" + Environment.NewLine;
            return ValidationResult.Failure;
          }
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Runs the name checks in a fixed order: box types, connectors, limits, warnings, presets. The
    /// first failure ends the run, so errors gains at most one message and later lists go
    /// unchecked. No files are touched.
    /// </summary>
    public ValidationResult ValidateAll(ref string warnings, ref string errors)
    {
      for (int index = 0; index < this.item.Set.BoxTypes.Count; index++)
      {
        if (this.ValidateBoxType(index, this.item.Set, ref errors) == ValidationResult.Failure)
          return ValidationResult.Failure;
      }
      for (int index = 0; index < this.item.Set.Connectors.Count; index++)
      {
        if (this.ValidateConnector(index, this.item.Set, ref errors) == ValidationResult.Failure)
          return ValidationResult.Failure;
      }
      for (int index = 0; index < this.item.Set.Limits.Count; index++)
      {
        if (this.ValidateLimit(index, this.item.Set, ref errors) == ValidationResult.Failure)
          return ValidationResult.Failure;
      }
      for (int index = 0; index < this.item.Set.Warnings.Count; index++)
      {
        if (this.ValidateWarning(index, this.item.Set, ref errors) == ValidationResult.Failure)
          return ValidationResult.Failure;
      }
      for (int index = 0; index < this.item.Set.Presets.Count; index++)
      {
        if (this.ValidateClusterSetup(index, this.item.Set, ref errors) == ValidationResult.Failure)
          return ValidationResult.Failure;
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Both indexes refer to ClusterSetups. The groups must hold the same number of Options, and
    /// every option name of the second group must be found in the first. For example, {A, B}
    /// against {B, C} passes the count check but fails on C, which is reported as missing from the
    /// first group.
    /// </summary>
    private ValidationResult ValidateFilterGroupPair(int firstIndex, int secondIndex, ref string errors)
    {
      // The header is built before any check so that both failure messages can start with it.
      string header = "The Filter Groups " + PathDisplay.a(this.item.Set.ClusterSetups[firstIndex].Name) + " and " + PathDisplay.a(this.item.Set.ClusterSetups[secondIndex].Name) + " are assigned to same Input." + Environment.NewLine;
      if (this.item.Set.ClusterSetups[firstIndex].Options.Count != this.item.Set.ClusterSetups[secondIndex].Options.Count)
      {
        errors = errors + header + Environment.NewLine + "They must include the same number of Filter Definitions." + Environment.NewLine;
        return ValidationResult.Failure;
      }
      for (int index = 0; index < this.item.Set.ClusterSetups[firstIndex].Options.Count; index++)
      {
        if (this.item.Set.ClusterSetups[firstIndex].Options.IndexOf(this.item.Set.ClusterSetups[secondIndex].Options[index].Name) < 0)
        {
          errors = errors + header + Environment.NewLine + "The keys of one Filter Group must exist in the other Filter Group also. The key  " + PathDisplay.a(this.item.Set.ClusterSetups[secondIndex].Options[index].Name) + " is missing in Filter Group " + PathDisplay.a(this.item.Set.ClusterSetups[firstIndex].Name) + "." + Environment.NewLine;
          return ValidationResult.Failure;
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Three checks run in order. First, each Section's Comment must name an entry of spec.Sources.
    /// Second, a box type with Sections must have at least one Layer. Third, every Layer needs
    /// Items, and each item must report a source name through GetNames that exists among the
    /// Sections; its links are then matched against each Section name with TryGetLink.
    /// </summary>
    private ValidationResult ValidateBoxType(int boxIndex, Specification spec, ref string errors)
    {
      for (int sourceIndex = 0; sourceIndex < spec.BoxTypes[boxIndex].Sections.Count; sourceIndex++)
      {
        string sourceName = spec.BoxTypes[boxIndex].Sections[sourceIndex].Comment;
        if (spec.Sources.IndexOf(sourceName) < 0)
        {
          errors = errors + "Source " + spec.BoxTypes[boxIndex].Sections[sourceIndex].Name + " in Box Type " + spec.BoxTypes[boxIndex].Name + " refers to unknown Source Sefinition: " + PathDisplay.a(sourceName) + Environment.NewLine;
          return ValidationResult.Failure;
        }
      }
      if (spec.BoxTypes[boxIndex].Sections.Count > 0 && spec.BoxTypes[boxIndex].Layers.Count == 0)
      {
        errors = errors + "There is at least one Source defined for Box Type " + spec.BoxTypes[boxIndex].Name + ", but there is no Input Configuration defined." + Environment.NewLine;
        return ValidationResult.Failure;
      }
      for (int configIndex = 0; configIndex < spec.BoxTypes[boxIndex].Layers.Count; configIndex++)
      {
        if (spec.BoxTypes[boxIndex].Layers[configIndex].Items.Count == 0)
        {
          errors = errors + "Input Configuration " + spec.BoxTypes[boxIndex].Layers[configIndex].Name + " in Box Type " + spec.BoxTypes[boxIndex].Name + " does not have any Inputs." + Environment.NewLine;
          return ValidationResult.Failure;
        }
        // linked is rebuilt for each Layer, so within one input configuration each Section may be
        // linked by only one input, while different configurations may reuse the same Section.
        bool[] linked = new bool[spec.BoxTypes[boxIndex].Sections.Count];
        for (int inputIndex = 0; inputIndex < spec.BoxTypes[boxIndex].Layers[configIndex].Items.Count; inputIndex++)
        {
          string inputLabel = "Input #" + (inputIndex + 1).ToString() + " of Input Configuration " + spec.BoxTypes[boxIndex].Layers[configIndex].Name + " in Box Type " + spec.BoxTypes[boxIndex].Name;
          string source;
          string filterGroup;
          if (spec.BoxTypes[boxIndex].Layers[configIndex].Items[inputIndex].GetNames(out source, out filterGroup))
          {
            if (spec.BoxTypes[boxIndex].Sections.IndexOf(source) < 0)
            {
              errors = errors + inputLabel + " links to unknown Source: " + PathDisplay.a(source) + Environment.NewLine;
              return ValidationResult.Failure;
            }
          }
          else
          {
            errors = errors + inputLabel + " is not linked to any Sources." + Environment.NewLine;
            return ValidationResult.Failure;
          }
          // firstGroup and firstGroupIndex record the filter group of the first linked Section of
          // this input; an empty group string is what the messages call <External>. Later links
          // must agree: either all external, or all groups that pass ValidateFilterGroupPair
          // against the first one. For example, S1 to G1 then S2 to G2 compares G2 with G1, while
          // S1 external then S2 to G1 fails below.
          string firstGroup = "";
          int firstGroupIndex = -1;
          bool anyLinked = false;
          for (int index = 0; index < spec.BoxTypes[boxIndex].Sections.Count; index++)
          {
            // source is reused here for each Section name, replacing the value from GetNames.
            source = spec.BoxTypes[boxIndex].Sections[index].Name;
            if (spec.BoxTypes[boxIndex].Layers[configIndex].Items[inputIndex].TryGetLink(source, out filterGroup))
            {
              if (linked[index])
              {
                errors = errors + inputLabel + " links to the Source: " + PathDisplay.a(source) + ", this Source is already linked to by another Input." + Environment.NewLine;
                return ValidationResult.Failure;
              }
              linked[index] = true;
              if (filterGroup != "")
              {
                int groupIndex;
                if ((groupIndex = spec.ClusterSetups.IndexOf(filterGroup)) < 0)
                {
                  errors = errors + inputLabel + " refers to unknown Filter Group: " + PathDisplay.a(filterGroup) + Environment.NewLine;
                  return ValidationResult.Failure;
                }
                if (!anyLinked)
                {
                  firstGroup = filterGroup;
                  firstGroupIndex = groupIndex;
                }
                else
                {
                  if (firstGroup == "")
                  {
                    errors = errors + inputLabel + " cannot refer to <External> and to a Filter Group at the same time." + Environment.NewLine;
                    return ValidationResult.Failure;
                  }
                  // The pair check writes into a separate string so that its message can follow
                  // this input's label.
                  string pairErrors = "";
                  if (this.ValidateFilterGroupPair(groupIndex, firstGroupIndex, ref pairErrors) == ValidationResult.Failure)
                  {
                    errors = errors + inputLabel + ": " + Environment.NewLine + pairErrors;
                    return ValidationResult.Failure;
                  }
                }
              }
              else if (anyLinked && firstGroup != "")
              {
                errors = errors + inputLabel + " cannot not refer to <External> and to a Filter Group at the same time." + Environment.NewLine;
                return ValidationResult.Failure;
              }
              anyLinked = true;
            }
          }
        }
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Description may be empty, but if set it must name a FilterGroup. Category and Identifier
    /// have no empty exemption: each must name a FilterGroup or a BoxType, reported as the lower
    /// and upper box or frame.
    /// </summary>
    private ValidationResult ValidateConnector(int connectorIndex, Specification spec, ref string errors)
    {
      string name = spec.Connectors[connectorIndex].Description;
      if (name != "" && spec.FilterGroups.IndexOf(name) < 0)
      {
        errors = errors + "Connector #" + (connectorIndex + 1).ToString() + " refers to unknown frame: " + PathDisplay.a(name) + Environment.NewLine;
        return ValidationResult.Failure;
      }
      name = spec.Connectors[connectorIndex].Category;
      if (spec.FilterGroups.IndexOf(name) < 0 && spec.BoxTypes.IndexOf(name) < 0)
      {
        errors = errors + "Connector #" + (connectorIndex + 1).ToString() + " refers to unknown lower box or frame: " + PathDisplay.a(name) + Environment.NewLine;
        return ValidationResult.Failure;
      }
      name = spec.Connectors[connectorIndex].Identifier;
      if (spec.FilterGroups.IndexOf(name) >= 0)
        return ValidationResult.Success;
      if (spec.BoxTypes.IndexOf(name) >= 0)
        return ValidationResult.Success;
      errors = errors + "Connector #" + (connectorIndex + 1).ToString() + " refers to unknown upper box or frame: " + PathDisplay.a(name) + Environment.NewLine;
      return ValidationResult.Failure;
    }

    /// <summary>
    /// A non-empty b must name a FilterGroup. For kind EntryKind.b, d must name a FilterGroup or a
    /// BoxType. For MinimumCabinets, the Value is compared with every limit of kind EntryKind.e
    /// whose b matches or where either b is empty; a larger Value fails.
    /// </summary>
    private ValidationResult ValidateLimit(int limitIndex, Specification spec, ref string errors)
    {
      string name = spec.Limits[limitIndex].b;
      if (name != "" && spec.FilterGroups.IndexOf(name) < 0)
      {
        errors = errors + "Limit #" + (limitIndex + 1).ToString() + " refers to unknown frame: " + PathDisplay.a(name) + Environment.NewLine;
        return ValidationResult.Failure;
      }
      if (spec.Limits[limitIndex].Kind == FrameLimits.EntryKind.b)
      {
        name = spec.Limits[limitIndex].d;
        if (spec.FilterGroups.IndexOf(name) < 0 && spec.BoxTypes.IndexOf(name) < 0)
        {
          errors = errors + "Limit #" + (limitIndex + 1).ToString() + " refers to unknown box: " + PathDisplay.a(name) + Environment.NewLine;
          return ValidationResult.Failure;
        }
      }
      if (spec.Limits[limitIndex].Kind == FrameLimits.EntryKind.MinimumCabinets)
        for (int index = 0; index < spec.Limits.Count; index++)
        {
          // An empty frame name matches any other. So a MinimumCabinets limit on frame F with
          // Value 4 conflicts with an EntryKind.e limit with empty b and Value 3, since 4 > 3.
          if (spec.Limits[index].Kind == FrameLimits.EntryKind.e && (spec.Limits[index].b == spec.Limits[limitIndex].b || spec.Limits[index].b == "" || spec.Limits[limitIndex].b == "") && spec.Limits[limitIndex].Value > spec.Limits[index].Value)
          {
            errors = errors + "Limit #" + (limitIndex + 1).ToString() + " defines a minimum number of boxes that is greater than the allowed maximum number of boxes given by Limit #" + (index + 1).ToString() + ".\r";
            return ValidationResult.Failure;
          }
        }
      return ValidationResult.Success;
    }

    /// <summary>
    /// A non-empty FrameName must name a FilterGroup; an empty one passes.
    /// </summary>
    private ValidationResult ValidateWarning(int warningIndex, Specification spec, ref string errors)
    {
      string name = spec.Warnings[warningIndex].FrameName;
      if (name != "" && spec.FilterGroups.IndexOf(name) < 0)
      {
        errors = errors + "Warning #" + (warningIndex + 1).ToString() + " refers to unknown Frame: " + PathDisplay.a(name) + '\r';
        return ValidationResult.Failure;
      }
      return ValidationResult.Success;
    }

    /// <summary>
    /// Every item in the preset's Details must give a BoxName found in BoxTypes; the message
    /// numbers boxes from 1.
    /// </summary>
    private ValidationResult ValidateClusterSetup(int setupIndex, Specification spec, ref string errors)
    {
      for (int index = 0; index < spec.Presets[setupIndex].Details.Items.Count; index++)
      {
        string boxType = spec.Presets[setupIndex].Details.Items[index].BoxName;
        if (spec.BoxTypes.IndexOf(boxType) < 0)
        {
          errors = errors + "Box #" + (index + 1).ToString() + " in Cluster Setup " + spec.Presets[setupIndex].Name + " refers to unknown box type: " + PathDisplay.a(boxType) + Environment.NewLine;
          return ValidationResult.Failure;
        }
      }
      return ValidationResult.Success;
    }
  }
}
