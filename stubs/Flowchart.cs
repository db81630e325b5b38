// Stand-in for the flowchart editor and the RCB-4 board's library; Main plays the editor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using Extensions.Collections;
using Flowchart.Activity;
using KondoRobot.Rcb4;

namespace Flowchart
{
    public class ActivityBase
    {
        public static ActivityBase Empty = new ActivityBase ();
        public Forms.Canvas MyCanvas;
        public bool Checked;
        public StringList ProgramCode = new StringList ();
        public string Hint;
        public int ImageIndex;
        public Guid GUID;
        public string Path;
        public Point Location;
        public Size Size;
        public ActivityBase Next;

        public virtual ActivityBase Run ()
        {
            return Next;
        }
    }
}

namespace Flowchart.Activity
{
    public interface IActivity : ICloneable
    {
        string Description { get; }
        string Group { get; }
        string BaseName { get; }
        int ImageIndex { get; set; }
        Guid GUID { get; set; }
        string Path { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
        StringList ProgramCode { get; set; }
        string Hint { get; set; }
        DialogResult ShowDialog ();
    }
}

namespace Flowchart.Forms
{
    public class Canvas
    {
        public object DataPack;

        static void Main (string[] args)
        {
            IActivity palette = (IActivity)Activator.CreateInstanceFrom (args [0], "Hold.Hold").Unwrap ();
            Console.WriteLine (palette.Group + " / " + palette.BaseName + ": " + palette.Description);
            ActivityBase block = (ActivityBase)palette.Clone ();
            SerialPort port = new SerialPort (args [1]);
            port.Open ();
            block.MyCanvas = new Canvas { DataPack = new Rcb4 { ComPort = port } };
            while (((IActivity)block).ShowDialog () == DialogResult.OK)
            {
                Console.WriteLine (block.Hint + ": the flow " + (block.Run () == ActivityBase.Empty ? "stopped" : "went on"));
            }
        }
    }
}

namespace Extensions.Collections
{
    public class StringList : List<string>
    {
        public string[] ToStringArray ()
        {
            return ToArray ();
        }
    }

    public class ByteList : List<byte>
    {
        public string CommaText
        {
            set { AddRange (Array.ConvertAll (value.Split (','), byte.Parse)); }
        }

        public byte[] Bytes
        {
            get { return ToArray (); }
        }
    }
}

namespace KondoRobot
{
    public static class Command
    {
        public static bool Synchronize (SerialPort port, byte[] command, ref byte[] reply)
        {
            port.Write (command, 0, command.Length);
            return WaitResponse (port, ref reply) && reply [2] == 6;
        }

        public static bool WaitResponse (SerialPort port, ref byte[] buffer)
        {
            try
            {
                for (int read = 0; read < buffer.Length; )
                {
                    read += port.Read (buffer, read, buffer.Length - read);
                }
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }
    }
}

namespace KondoRobot.Rcb4
{
    public class Rcb4
    {
        public SerialPort ComPort;
        public Forms.Config Config = new Forms.Config ();
    }
}

namespace KondoRobot.Rcb4.Forms
{
    public class Config
    {
        public int Frame = 10;
    }
}

namespace KondoRobot.Rcb4.Dialogs
{
    public class LinkHoldDialog : Form
    {
        public Rcb4 Rcb4Settings;
        public StringList ProgramCode = new StringList ();
        TextBox lines = new TextBox { Multiline = true, Dock = DockStyle.Fill };
        TextBox hint = new TextBox { Dock = DockStyle.Bottom };

        public string Hint
        {
            get { return hint.Text; }
        }

        public LinkHoldDialog ()
        {
            Controls.AddRange (new Control[] { lines, hint,
                new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom },
                new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom } });
            Load += (sender, e) => lines.Lines = ProgramCode.ToStringArray ();
            FormClosed += (sender, e) =>
            {
                ProgramCode.Clear ();
                ProgramCode.AddRange (lines.Lines);
            };
        }
    }
}
