/*
 * Tests a Hold flowchart block against a fake RCB-4 link: socat joins two pseudo-terminals, so
 * bytes the block writes on the editor port arrive on the board port, and bytes queued on the
 * board port become the board's replies. Place builds each block with its port reached through the
 * canvas's Rcb4 data pack. The tests check three things: that cloning gives a bare copy with the
 * palette texts, that Run sends one command line and picks the next activity from the replies, and
 * that the dialog replaces code and hint only on OK.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Flowchart;
using Flowchart.Activity;
using Flowchart.Forms;
using KondoRobot.Rcb4;
using Xunit;

namespace Hold.Tests
{
    public class HoldTests
    {
        /// <summary>
        /// As comma text this becomes the nine bytes 9,6,0,30,1,2,3,4,5, which the Run test expects
        /// to see on the board side.
        /// </summary>
        const string Line = "9,6,0,30,1,2,3,4,5";
        /// <summary>
        /// A missing reply ends in a timeout after one second. The Run test checks that the block
        /// leaves this value as it found it.
        /// </summary>
        static SerialPort editor = new SerialPort ("/tmp/hold-editor") { ReadTimeout = 1000 };
        static SerialPort board = new SerialPort ("/tmp/hold-board");

        static HoldTests ()
        {
            Process.Start ("socat", "-T 60 pty,link=/tmp/hold-editor,raw pty,link=/tmp/hold-board,raw");
            // Gives socat time to create both links before Open.
            Thread.Sleep (1000);
            editor.Open ();
            board.Open ();
        }

        static Hold Place (params string[] lines)
        {
            Hold block = new Hold ();
            block.MyCanvas = new Canvas { DataPack = new Rcb4 { ComPort = editor } };
            block.ProgramCode.AddRange (lines);
            // A marker value, so the dialog test can see whether the hint was replaced.
            block.Hint = "kept";
            return block;
        }

        [Fact]
        public void PaletteListsTheBlockAndPlacesFreshCopies ()
        {
            IActivity copy = (IActivity)Place (Line).Clone ();
            Assert.Equal ("Position / Hold: Sends its command line and waits for the motion to finish.",
                copy.Group + " / " + copy.BaseName + ": " + copy.Description);
            Assert.Empty (copy.ProgramCode);
            Assert.Null (copy.Hint);
        }

        [Theory]
        [InlineData (new byte[] { 4, 6, 6, 16, 0, 0, 0, 0, 0, 0, 0, 0 }, 1, false)]
        [InlineData (new byte[] { 4, 6, 6, 16 }, 1, true)]
        [InlineData (new byte[] { 4, 6, 21, 31 }, 1, false)]
        [InlineData (new byte[0], 2, false)]
        public void RunSendsOneLineAndWaitsForTheMotion (byte[] replies, int lines, bool stops)
        {
            Hold block = Place (lines == 1 ? new[] { Line } : new[] { Line, Line });
            // A separate instance, so Assert.Same can tell Next apart from ActivityBase.Empty.
            block.Next = new ActivityBase ();
            // The replies are queued before Run, so they are already waiting on the editor port
            // when the block reads.
            board.Write (replies, 0, replies.Length);
            Assert.Same (stops ? ActivityBase.Empty : block.Next, block.Run ());
            Assert.Equal (stops, block.Checked);
            Assert.Equal (1000, editor.ReadTimeout);
            // Lets the bytes the block wrote reach the board port before BytesToRead is sampled.
            Thread.Sleep (100);
            // If more than the nine line bytes arrived, this array is longer and the comparison
            // fails. With two lines it must be empty, so nothing may be sent.
            byte[] sent = new byte [board.BytesToRead];
            if (lines == 1)
            {
                board.Read (sent, 0, 9);
            }
            Assert.Equal (lines == 1 ? new byte[] { 9, 6, 0, 30, 1, 2, 3, 4, 5 } : new byte[0], sent);
        }

        [Theory]
        [InlineData (DialogResult.OK, "1,2", "typed")]
        [InlineData (DialogResult.Cancel, Line, "kept")]
        public void DialogReplacesLinesAndHintOnlyOnOk (DialogResult answer, string line, string hint)
        {
            Hold block = Place (Line);
            // Runs once the modal dialog is idle. It fills the first two controls, the code box
            // and then the hint box, and setting DialogResult closes the dialog.
            EventHandler type = (sender, e) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    Form dialog = Application.OpenForms [0];
                    dialog.Controls [0].Text = "1,2";
                    dialog.Controls [1].Text = "typed";
                    dialog.DialogResult = answer;
                }
            };
            Application.Idle += type;
            Assert.Equal (answer, ((IActivity)block).ShowDialog ());
            // Unhooked so that later tests are not driven by this handler.
            Application.Idle -= type;
            Assert.Equal (new[] { line }, block.ProgramCode);
            Assert.Equal (hint, block.Hint);
        }
    }
}
