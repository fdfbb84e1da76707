/*
 * Drives MainForm.Record directly on the test thread against rooms from the shared room server.
 * Each test gets a new form and a unique temporary path, and both are cleaned up in Dispose.
 * AssertRecorded checks that the file holds a stream, and the cases cover a full broadcast, a user
 * stop, a dropped stream, a backup host, a room not live, a held file and closing the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PandaTVRecorder;
using Xunit;

[Collection("room server")]
public class MainFormTests : IDisposable
{
    private readonly MainForm form = new MainForm();
    private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".flv");

    public void Dispose()
    {
        form.Dispose();
        File.Delete(path);
    }

    private void AssertRecorded()
    {
        byte[] data = File.ReadAllBytes(path);
        // An FLV file starts with the ASCII signature FLV.
        Assert.Equal("FLV", Encoding.ASCII.GetString(data, 0, 3));
        // The 9-byte header plus the 4-byte first previous-tag size make 13 bytes, so a longer
        // file holds some tag data.
        Assert.True(data.Length > 13);
    }

    [Fact]
    public void LiveRoomIsRecordedUntilItsBroadcastEnds()
    {
        form.Record(new FLV("10"), path);
        AssertRecorded();
    }

    [Fact]
    public void RecordingStopsOnceTheUserWantsItTo()
    {
        FLV flv = new FLV("40");
        // Sets the flag from a pool thread after one second; the 30 second limit shows that Record
        // returned because of the flag.
        Task.Delay(1000).ContinueWith(_ => flv.isUserWantThreadStop = true);
        Stopwatch watch = Stopwatch.StartNew();
        form.Record(flv, path);
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
        AssertRecorded();
    }

    [Fact]
    public void DroppedStreamKeepsWhatWasRecorded()
    {
        form.Record(new FLV("50"), path);
        // The label is found by the Name given to it in InitializeComponent.
        Assert.StartsWith("录制中断", form.Controls["labelState"].Text);
        AssertRecorded();
    }

    [Fact]
    public void RoomWithoutItsMainHostIsRecordedFromABackup()
    {
        form.Record(new FLV("30"), path);
        AssertRecorded();
    }

    [Fact]
    public void RoomThatIsNotLiveWritesNoFile()
    {
        form.Record(new FLV("20"), path);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void FileHeldOpenIsLeftUntouched()
    {
        File.WriteAllText(path, "held");
        // The open FileStream holds the file, so Record reports it as held and never creates its
        // own FileStream.
        using (new FileStream(path, FileMode.Open))
        {
            form.Record(new FLV("10"), path);
        }
        Assert.Equal("held", File.ReadAllText(path));
    }

    [Fact]
    public void ClosingTheWindowEndsTheRecordingFirst()
    {
        form.Show();
        Control state = form.Controls["labelState"];
        FLV flv = new FLV("40");
        // As the button does, without writing beside the test host.
        typeof(MainForm).GetField("recording", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, flv);
        // Record runs off the window thread, so ShowState goes through Invoke, and the loop below
        // must pump messages with DoEvents for those calls to run.
        Task.Run(() => form.Record(flv, path));
        // Up to 100 passes of 100 ms; at the tenth pass Close is cancelled but sets the stop flag,
        // and Record then closes the form, which disposes it and ends the loop.
        for (int i = 0; i < 100 && !form.IsDisposed; i++)
        {
            if (i == 10)
            {
                form.Close();
            }
            Application.DoEvents();
            Thread.Sleep(100);
        }
        // A stop through the flag ends with the normal end message, not the message for an
        // interrupted stream.
        Assert.StartsWith("录制结束", state.Text);
        AssertRecorded();
    }
}
