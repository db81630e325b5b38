/*
 * A flowchart activity in the "Position" group that sends one stored command to an RCB4 controller
 * over its serial port and waits for the reply. Run parses the stored comma text into bytes,
 * passes them to Command.Synchronize, then waits for a response with a read timeout stretched for
 * the motion before moving on via base.Run. ShowDialog edits that command through LinkHoldDialog,
 * and the explicit IActivity members forward to the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Collections.Generic;
using Flowchart;
using Flowchart.Activity;
using Flowchart.Forms;
using Extensions.Collections;
using KondoRobot;
using KondoRobot.Rcb4;
using KondoRobot.Rcb4.Forms;
using KondoRobot.Rcb4.Dialogs;
using System.IO;

namespace Hold
{
    public class Hold : ActivityBase, IActivity
    {
        public Hold () : base()
        {
        }


        public string Description
        {
            get { return Properties.Resource.DescriptionText; }
        }


        public string Group
        {
            get { return "Position"; }
        }


        public string BaseName
        {
            get { return "Hold"; }
        }


        /// <summary>
        /// Returns a fresh Hold; the stored ProgramCode and Hint are not carried over to the clone.
        /// </summary>
        public object Clone ()
        {
            return new Hold();
        }


        public override ActivityBase Run ()
        {
            // Checked stays true while running and is cleared only on the path that reaches
            // base.Run.
            this.Checked = true;
            byte[] data = new byte[4];
            // Runs only when exactly one command is stored; with none or several, nothing is sent
            // and execution moves straight on.
            if (ProgramCode.Count == 1)
            {
                KondoRobot.Rcb4.Rcb4 rcb4 = MyCanvas.DataPack as KondoRobot.Rcb4.Rcb4;
                SerialPort port = rcb4.ComPort;
                ByteList sendJoints = new ByteList ();
                // The command is kept as comma-separated text and parsed into bytes here.
                sendJoints.CommaText = (string)ProgramCode [0];
                if (Command.Synchronize (port, sendJoints.Bytes, ref data))
                {
                    int readTimeout = port.ReadTimeout;
                    // The wait grows with the fourth command byte: with Frame 10 and that byte 20,
                    // ReadTimeout becomes 10 * 25 = 250 ms.
                    int wait = rcb4.Config.Frame * (sendJoints [3] + 5);
                    port.ReadTimeout = wait;

                    byte[] jointMotions = new byte [8];
                    bool ok = Command.WaitResponse (port, ref jointMotions);
                    // The original timeout is restored before the result is checked, so both
                    // outcomes leave the port as they found it.
                    port.ReadTimeout = readTimeout;
                    if (ok == false)
                    {
                        // A failed response returns Empty instead of the next activity, leaving
                        // Checked set.
                        return Empty;
                    }
                }
            }
            this.Checked = false;
            return base.Run ();
        }


        public DialogResult ShowDialog ()
        {
            LinkHoldDialog dialog = new LinkHoldDialog ();
            dialog.Rcb4Settings = this.MyCanvas.DataPack as KondoRobot.Rcb4.Rcb4;
            // The dialog works on a copy, so cancelling leaves this activity's commands unchanged.
            foreach (string command in this.ProgramCode)
            {
                dialog.ProgramCode.Add (command);
            }
            DialogResult result = dialog.ShowDialog ();
            if (result == DialogResult.OK)
            {
                // On OK the list is replaced wholesale and the dialog's hint is taken.
                this.ProgramCode.Clear ();
                this.ProgramCode.AddRange(dialog.ProgramCode.ToStringArray ());
                this.Hint = dialog.Hint;
            }
            dialog.Dispose ();
            return result;
        }


        #region IActivity の実装

        int IActivity.ImageIndex
        {
            get
            {
                return base.ImageIndex;
            }
            set 
            {
                base.ImageIndex = value;
            }
        }

        Guid IActivity.GUID
        {
            get
            {
                return base.GUID;
            }
            set
            {
                base.GUID = value;
            }
        }

        string IActivity.Path
        {
            get
            {
                return base.Path;
            }
            set
            {
                base.Path = value;
            }
        }

        Point IActivity.Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        Size IActivity.Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        StringList IActivity.ProgramCode
        {
            get
            {
                return base.ProgramCode;
            }
            set
            {
                base.ProgramCode = value;
            }
        }

        string IActivity.Hint
        {
            get
            {
                return base.Hint;
            }
            set
            {
                base.Hint = value;
            }
        }
        #endregion
    }
}
