using System;
using System.Diagnostics;

namespace Telvovel.XBF.Utilities.Debug
{
    /// <summary>
    /// this is a class to be used for timing segments of code in the XBF.
    /// usage:
    /// 
    /// using (new DebugTimer())
    /// {
    ///     do some code stuff
    /// }
    /// </summary>
    public class DebugTimer : IDisposable
    {
        private Stopwatch _stopWatch;
        private string _operationMessage;

        /// <summary>
        /// ctor.  start the watch when ctor'ed
        /// </summary>
        /// <param name="operationMessage">this will be set from the caller</param>
        public DebugTimer(String operationMessage = "")
        {
            // The message is kept but never written anywhere; Dispose only computes the elapsed
            // text.
            _operationMessage = operationMessage;
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
        }

        /// <summary>
        /// stop the stopwatch, and format the elapsed time
        /// </summary>
        public void Dispose()
        {
            _stopWatch.Stop();

            TimeSpan ts = _stopWatch.Elapsed;
            // Hours are taken from the TimeSpan, so runs of a day or more drop the day part; 1.5
            // seconds formats as "00:00:01.500".
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }
    }
}
