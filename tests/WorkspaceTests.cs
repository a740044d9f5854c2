using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BrivaTia.Tests
{
    public class WorkspaceTests
    {
        static string ShippedLibrary()
        {
            // The library file is expected next to the assembly that defines Workspace.
            return Path.Combine(Path.GetDirectoryName(typeof(Workspace).Assembly.Location), "WelriZo-v2.gll");
        }

        static string[] FrameNames(LoudspeakerChannel channel)
        {
            var frames = channel.Presenter.SpeakerArray.Configuration.Frames;
            return Enumerable.Range(0, frames.Count).Select(i => frames[i].GetName()).ToArray();
        }

        // The host's side of the exchange: size in 4-byte words, a buffer of that size, the payload after 4 bytes.
        static byte[] Save(Workspace project, LoudspeakerChannel channel)
        {
            var data = new byte[project.GetSize(channel) * 4];
            project.CopyPayload(channel, data);
            return data;
        }

        [Fact]
        public void ManagerOpensTheShippedLibraryAddsChangesAndRemovesInstances()
        {
            var manager = new MultipleLoudspeakerCollectionSerializer();
            int first = manager.OpenProject(ShippedLibrary());
            // The extension is added when it is missing; the same library only gets another instance.
            int second = manager.OpenProject(Path.ChangeExtension(ShippedLibrary(), null));
            // Instance ids start at 1001 and grow with every open, even when the same library is
            // opened again.
            Assert.Equal(1001, first);
            Assert.Equal(1002, second);
            // Both instances share one loaded library.
            Assert.Single(manager.Projects);

            Workspace project;
            LoudspeakerChannel channel;
            Assert.True(manager.TryGetChannel(second, out project, out channel));
            Assert.Equal(SpeakerItem.SpeakerKind.LineArray, project.Loaded.Category);
            var array = channel.Presenter.SpeakerArray;
            int count = array.Configuration.Frames.Count;
            Assert.True(count > 0);
            Assert.Equal(count, array.Cabinets.Count);

            // Change the configuration: two more cabinets, validated (and so applied) against the library.
            var candidate = array.Configuration.Duplicate();
            candidate.TrimFrames(project.Loaded.Set, count + 2);
            string message;
            Assert.True(array.ValidateConfiguration(project.Loaded, candidate, out message), message);
            // Cabinets are only checked after Recalculate, and their count must match the frame
            // count again.
            array.Recalculate(project.Loaded);
            Assert.Equal(count + 2, array.Configuration.Frames.Count);
            Assert.Equal(count + 2, array.Cabinets.Count);
            // The other instance keeps its own configuration.
            Assert.True(manager.TryGetChannel(first, out project, out channel));
            Assert.Equal(count, channel.Presenter.SpeakerArray.Configuration.Frames.Count);

            // Remove both instances: the library goes with the last one.
            Assert.Equal(0, manager.SelectProject(first));
            Assert.Equal(0, manager.CloseProject());
            Assert.False(manager.TryGetChannel(first, out project, out channel));
            Assert.Single(manager.Projects);
            Assert.Equal(0, manager.SelectProject(second));
            Assert.Equal(0, manager.CloseProject());
            Assert.Empty(manager.Projects);
            // Once the instance is gone, selecting and closing both return -1.
            Assert.Equal(-1, manager.SelectProject(second));
            Assert.Equal(-1, manager.CloseProject());
        }

        [Fact]
        public void CollectionSavedToBytesComesBackInAFreshManager()
        {
            var manager = new MultipleLoudspeakerCollectionSerializer();
            int[] ids = { manager.OpenProject(ShippedLibrary()), manager.OpenProject(ShippedLibrary()) };
            Workspace project;
            LoudspeakerChannel channel;
            Assert.True(manager.TryGetChannel(ids[1], out project, out channel));
            var candidate = channel.Presenter.SpeakerArray.Configuration.Duplicate();
            // The second instance grows by three frames so that the two saved blobs differ.
            candidate.TrimFrames(project.Loaded.Set, candidate.Frames.Count + 3);
            string message;
            Assert.True(channel.Presenter.SpeakerArray.ValidateConfiguration(project.Loaded, candidate, out message), message);

            var saved = ids.Select(id =>
            {
                manager.TryGetChannel(id, out project, out channel);
                // The label is kept because it is enough to reopen the same library in another
                // manager.
                return new { project.Label, Names = FrameNames(channel), Data = Save(project, channel) };
            }).ToArray();
            Assert.NotEqual(saved[0].Names.Length, saved[1].Names.Length);

            var fresh = new MultipleLoudspeakerCollectionSerializer();
            foreach (var entry in saved)
            {
                int id = fresh.OpenProject(entry.Label);
                Assert.True(fresh.TryGetChannel(id, out project, out channel));
                // Restore returns 0 on success.
                Assert.Equal(0, project.Restore(channel, entry.Data));
                Assert.Equal(entry.Names, FrameNames(channel));
                Assert.Equal(entry.Names.Length, channel.Presenter.SpeakerArray.Cabinets.Count);
                // A restored instance saves byte for byte the blob it was restored from.
                Assert.Equal(entry.Data, Save(project, channel));
            }
            Assert.Single(fresh.Projects);
            Assert.Equal(2, fresh.Projects[0].Items.Count);

            // A blob of a library whose file is missing: that library does not open, and the blob, naming
            // another library file, resets an instance of this library to its default.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            byte[] blob;
            try
            {
                var copy = Path.Combine(folder, "Other.gll");
                SpeakerItem library;
                Assert.True(SpeakerItemLoader.TryLoad(ShippedLibrary(), out library));
                // The copy records its own new path, so a blob saved from it names this file
                // rather than the shipped one.
                library.FilePath = copy;
                SpeakerItemLoader.Save(copy, library);
                var other = new MultipleLoudspeakerCollectionSerializer();
                int otherId = other.OpenProject(copy);
                Assert.True(other.TryGetChannel(otherId, out project, out channel));
                candidate = channel.Presenter.SpeakerArray.Configuration.Duplicate();
                candidate.TrimFrames(project.Loaded.Set, candidate.Frames.Count + 1);
                Assert.True(channel.Presenter.SpeakerArray.ValidateConfiguration(project.Loaded, candidate, out message), message);
                blob = Save(project, channel);
                // Deleting the file makes every later open of it fail, which returns -1.
                File.Delete(copy);
                Assert.Equal(-1, new MultipleLoudspeakerCollectionSerializer().OpenProject(copy));
            }
            finally
            {
                // This runs even when an assertion fails, so no temporary folder is left behind.
                Directory.Delete(folder, true);
            }

            // The fresh manager handed out the same ids in the same order, so ids[1] names its
            // second instance.
            Assert.True(fresh.TryGetChannel(ids[1], out project, out channel));
            Assert.Equal(0, project.Restore(channel, blob));
            // The reset instance now has the unchanged default frames of the first saved instance.
            Assert.Equal(saved[0].Names, FrameNames(channel));
        }
    }
}
