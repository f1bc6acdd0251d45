/*
 * Pairs a status code with the sessions it accompanies.
 */
using System.Collections.Generic;
using DRABETRO.Model;

namespace DRABETRO
{
    public class SessionWrapper
    {
        public StatusCode Status { get; set; }
        public IList<Session> Sessions { get; set; }
    }
}
