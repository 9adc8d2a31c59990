/*
 * Polls SRAP.donneAvancement for one job and element, starting as soon as the timer is built. Each
 * tick disables the timer during the call so ticks do not overlap, and polling resumes only while
 * donneAvancement returns true.
 */
using System.Timers;

namespace SELLELIN
{
    class MonTimer : System.Timers.Timer
    {
        private ElementFileAttente _elem;
        private string _job;
        private SRAP _srap;

        public MonTimer(double interval, ElementFileAttente elem, string job, SRAP srap) : base(interval)
        {
            _elem = elem;
            _job = job;
            _srap = srap;
            this.Elapsed += new  ElapsedEventHandler(MonTimer_Elapsed);
            this.Enabled = true; 
        }

        private void MonTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Enabled = false;
            if (!_srap.donneAvancement(_job, _elem))
            {
                this.Enabled = false;
                
            } else
            {
                this.Enabled = true;
            }
        }

    }

}
