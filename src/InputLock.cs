namespace GK2DayPlanner
{
    // InputLock: takes the gamepad from the game while the week window is open.
    //
    // While held, Pad.Intercept moves the game's pad input into Pad's own
    // buffers, so the game does not act on presses meant for the window.
    internal sealed class InputLock
    {
        private bool _held;

        public void Acquire()
        {
            _held = true;
            Pad.Owning = true;
        }

        // Gives the pad back; harmless when not held.
        public void Release()
        {
            if (!_held) return;
            _held = false;
            Pad.Owning = false;
        }
    }
}
