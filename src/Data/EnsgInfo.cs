/*
 * Collects four sets of identifier strings for one entry; each HashSet drops duplicate strings.
 */
using System.Collections.Generic;

namespace PerseusLibS.Data
{
    public class EnsgInfo
    {
        public HashSet<string> enst = new HashSet<string>();
        public HashSet<string> ensp = new HashSet<string>();
        public HashSet<string> geneName = new HashSet<string>();
        public HashSet<string> uniprot = new HashSet<string>();
    }
}
