// Stand-in for XNA's QualityOfService (Microsoft.Xna.Framework.Net): the link to a session found
// inside this process has no delay; bandwidth is not measured (0).
using System;

namespace Microsoft.Xna.Framework.Net
{
    public class QualityOfService
    {
        public TimeSpan AverageRoundtripTime
        {
            get { return TimeSpan.Zero; }
        }

        public TimeSpan MinimumRoundtripTime
        {
            get { return TimeSpan.Zero; }
        }

        public int BytesPerSecondDownstream
        {
            get { return 0; }
        }

        public int BytesPerSecondUpstream
        {
            get { return 0; }
        }
    }
}
