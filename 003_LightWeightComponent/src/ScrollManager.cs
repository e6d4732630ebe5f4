using System;
using System.Windows.Forms;

namespace Calvenor.Physics
{
    /// <summary>
    /// Reports a moving position or nothing: moving is false on the last notification of a run.
    /// </summary>
    public delegate void ScrollNotify(bool moving, int value, int speed);

    /// <summary>
    /// Moves a position toward a destination on the UI thread: every 20 ms it steps by the speed,
    /// then the speed is multiplied by the friction (1 keeps it constant). A run stops at the
    /// destination or when the speed runs out, and notifies every step and once more at the end.
    /// </summary>
    public class ScrollManager
    {
        private float _position;
        private int _destination;
        private float _speed;
        private float _friction;
        private ScrollNotify _notify;
        private Timer _timer;

        public ScrollManager(int position, int destination, int speed, float friction, ScrollNotify notify)
        {
            _position = position;
            _destination = destination;
            _speed = speed;
            _friction = friction;
            _notify = notify;

            _timer = new Timer();
            _timer.Interval = 20;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        public void setPosition(int position) { _position = position; }
        public void setSpeed(int speed) { _speed = speed; }
        public void setFriction(float friction) { _friction = friction; }
        public void setDestination(int destination) { _destination = destination; }

        public void start()
        {
            _timer.Enabled = true;
        }

        /// <summary>
        /// Ends a run where it is, without a notification.
        /// </summary>
        public void stop()
        {
            _timer.Enabled = false;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            float remaining = _destination - _position;
            bool arrived = Math.Abs(remaining) <= _speed;
            _position = arrived ? _destination : _position + Math.Sign(remaining) * _speed;
            _speed *= _friction;

            if (arrived || _speed < 1)
            {
                _timer.Enabled = false;
                _notify(false, (int)_position, 0);
                return;
            }
            _notify(true, (int)_position, (int)_speed);
        }
    }
}
