/*
 * Records a room's live stream into a file beside the program. A button click either starts a
 * recording or, if one is running, asks it to stop. Starting builds an FLV for the trimmed room
 * id, shows its name and title, stores it in recording, and runs Record on a background thread.
 * Record checks the room and the file, tries three stream addresses in turn, and copies the stream
 * until it ends or the stop flag is set. It then clears recording on the window thread and
 * finishes any close that was put off.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace PandaTVRecorder
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 正在录制的直播间，未录制时为 null
        /// </summary>
        private FLV recording;

        /// <summary>
        /// 用户已要求关闭窗口，录制结束后关闭
        /// </summary>
        private bool closing;

        public MainForm()
        {
            InitializeComponent();
        }

        private void buttonRecord_Click(object sender, EventArgs e)
        {
            // While a recording runs, the button only raises the stop flag; Record resets the
            // button text once it has finished.
            if (recording != null)
            {
                recording.isUserWantThreadStop = true;
                return;
            }
            FLV flv = new FLV(textBoxRoomID.Text.Trim());
            // Set before the thread starts, so a second click or a close request already finds the
            // running recording.
            recording = flv;
            labelRoom.Text = flv.GetRoomName() + " - " + flv.GetRoomTitle();
            buttonRecord.Text = "停止录制";
            // The name is the room id, an underscore and a 14-digit local timestamp to the second,
            // so two starts within one second share a name.
            string path = Path.Combine(Application.StartupPath, flv.roomID + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".flv");
            // A background thread does not keep the process alive after the message loop ends.
            new Thread(() => Record(flv, path)) { IsBackground = true }.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (recording != null)
            {
                // 先停止录制，文件关闭后再关闭窗口
                recording.isUserWantThreadStop = true;
                closing = true;
                // The close is cancelled for now; Record calls Close again after clearing
                // recording, and that second call goes through.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// 把直播流录制到文件，直到直播结束或用户停止
        /// </summary>
        public void Record(FLV flv, string path)
        {
            // The checks run in order, and each failure only shows a message, so no file is
            // created unless a stream opens.
            if (!flv.isLive())
            {
                ShowState("主播未开播");
            }
            else if (Common.VerifyFileIsOpen(path))
            {
                ShowState("文件被占用：" + path);
            }
            else
            {
                // Each backup address is tried only when the one before it gave null.
                Stream stream = OpenFLV(flv.GetFLVURL()) ?? OpenFLV(flv.GetFLVURLBak()) ?? OpenFLV(flv.GetFLVURLBak2());
                if (stream == null)
                {
                    ShowState("无法连接直播流，请稍后再试");
                }
                else
                {
                    try
                    {
                        // Disposing both streams here closes the file before the end message is
                        // shown and before the form may close; FileMode.Create empties any earlier
                        // file of that name.
                        using (stream)
                        using (FileStream file = new FileStream(path, FileMode.Create))
                        {
                            byte[] buffer = new byte[8192];
                            int count;
                            // The flag is checked before each Read, so a stop takes effect only
                            // after the current Read returns; a Read of 0 means the stream has
                            // ended.
                            while (!flv.isUserWantThreadStop && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                file.Write(buffer, 0, count);
                                ShowState("正在录制：" + Common.GetSize(file.Length));
                            }
                        }
                        // Shown both when the stream ended and when the user stopped.
                        ShowState("录制结束：" + Path.GetFileName(path));
                    }
                    catch (Exception e) when (e is IOException || e is WebException)
                    {
                        // 直播流中断，已录制的部分留在文件里
                        ShowState("录制中断：" + Path.GetFileName(path));
                    }
                }
            }
            // Runs after every outcome above, so the button resets and a deferred close completes.
            OnWindowThread(() =>
            {
                recording = null;
                buttonRecord.Text = "开始录制";
                if (closing)
                {
                    Close();
                }
            });
        }

        private static Stream OpenFLV(string url)
        {
            try
            {
                // Any exception becomes null so that the chain in Record moves on to the next
                // address.
                return Common.HTTPGetFLV(url);
            }
            catch
            {
                return null;
            }
        }

        private void ShowState(string state)
        {
            OnWindowThread(() => labelState.Text = state);
        }

        /// <summary>
        /// 在窗口线程上更新界面
        /// </summary>
        private void OnWindowThread(MethodInvoker update)
        {
            if (InvokeRequired)
            {
                // Invoke waits until the update has run on the window thread, so Record is paced
                // by the window's message loop.
                Invoke(update);
            }
            else
            {
                update();
            }
        }
    }
}
