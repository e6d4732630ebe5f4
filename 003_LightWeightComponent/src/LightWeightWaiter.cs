/*
 * A busy indicator that draws a ring of dots spaced 2π/9 apart and highlights one of them, moving
 * the highlight by one dot on each paint. A foreground thread started in the constructor calls the
 * form's Refresh delegate every 200 ms, using Invoke when it is off the UI thread, so the
 * highlight steps round at that rate. Dispose signals the thread to stop and pumps messages while
 * waiting for it to exit. Only then does it release the brushes and pens.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using ImageHelper;
using Delegates;

namespace LightWeightComponent
{
    public class LightWeightWaiter : LightWeightControl
    {
        // declare member objects
        SolidBrush brsMain;
        SolidBrush brsEarth;
        SolidBrush brsBack;
        SolidBrush brsNormal;
        SolidBrush brsHighlight;

        Pen penMain;
        Pen penNormal;
        Pen penHighlight;

        // initialize postion of earth
        double _currentAngle;
        /// <summary>
        /// Index of the highlighted dot; each paint advances it, wrapping from 9 back to 0.
        /// </summary>
        int _currentHightlight;
        double _orbitRadius = 100;
        double _sunRadius = 50;
        double _earthRadius = 30;

        LightWeightForm _frm;

        Thread t = null;
        /// <summary>
        /// Cleared by Dispose to end the loop in ThreadProc.
        /// </summary>
        bool _continueThread = true;
        /// <summary>
        /// Set to false by the thread as its last step; Dispose waits on this.
        /// </summary>
        bool _threaAlive = true;

        LightWeightRefrshNotify _notifier;
        
        public LightWeightWaiter(LightWeightForm frm)
        {
            _frm = frm;

            // The owning form's Refresh is captured once here and called from the worker thread.
            _notifier = _frm.Refresh;

            this._currentAngle = new Random().NextDouble() * Math.PI * 2;

            brsMain = new SolidBrush(Color.Orange);
            brsEarth = new SolidBrush(Color.Blue);
            brsBack = new SolidBrush(Color.LightGray);
            
            brsNormal = new SolidBrush(Color.FromArgb(150, 150, 150));
            brsHighlight = new SolidBrush(Color.Orange);

            penMain = new Pen(Color.FromArgb(150, 150, 150));
            penNormal = new Pen(Color.FromArgb(50, 50, 50), 4);
            penHighlight = new Pen(Color.Orange, 5);

            // The default is a foreground thread, so it runs until Dispose stops it or a refresh
            // call throws.
            t = new Thread(this.ThreadProc);
            t.Start();
        }

        public override void OnPaint(PaintEventArgs e)
        {
            int index = 0;
            for (double ang = 0; ang < Math.PI * 2; ang += Math.PI / 4.5)
            {
                SolidBrush brs = brsNormal;
                if (index == this._currentHightlight)
                    brs = brsHighlight;

                // Dot centers lie on an ellipse at 30% of the width and height from the center;
                // each dot is 14 pixels across and offset by 7 to center it.
                e.Graphics.FillEllipse(brs, new Rectangle((int)(Left + Width / 2 + Math.Cos(ang) * Width * 0.3 - 7), (int)(Top + Height / 2 + Math.Sin(ang) * Height * 0.3 - 7), 14, 14));
                index++;
            }
            // Every repaint advances the highlight, whatever caused the repaint.
            _currentHightlight++;

            if (_currentHightlight == 9)
            {
                _currentHightlight = 0;
            }
        }

        private void ThreadProc()
        {
            while (_continueThread == true)
            {
                // Invoke blocks this thread until the UI thread has run the refresh, and any
                // exception from the call ends the loop.
                try
                {
                    // Invoke if it required
                    if (_frm.InvokeRequired == true)
                        _frm.Invoke(_notifier, this);
                    else
                        _notifier(this);
                }
                // Program Closing 
                catch { break; }

                // lets processor has other job
                Thread.Sleep(200);
            }
            _threaAlive = false;
        }

        public override void Dispose()
        {
            this._continueThread = false;
            // DoEvents lets the UI thread run a refresh the worker may be blocked on in Invoke, so
            // the worker can reach the flag check and exit.
            while (_threaAlive == true)
            {
                Thread.Sleep(200);
                Application.DoEvents();
            }

            // event chain
            base.Dispose();

            brsMain.Dispose();
            this.brsMain = null;
            brsEarth.Dispose();
            this.brsEarth = null;
            brsBack.Dispose();
            this.brsBack = null;
            brsNormal.Dispose();
            this.brsNormal = null;
            brsHighlight.Dispose();
            this.brsHighlight = null;
            penMain.Dispose();
            this.penMain = null;
            penNormal.Dispose();
            this.penNormal = null;
            penHighlight.Dispose();
            this.penHighlight = null;
        }
    }
}
