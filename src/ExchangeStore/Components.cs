/*
 * Pairs a runtime requirement with a list of component entries, both given at construction and
 * exposed through getter-only properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

using NativeMethods = Autodesk.Navisworks.Internal.ARXWrapper.NativeMethods;

namespace Autodesk.ExchangeStore
{
    class Components
    {
        RunTimeInfo m_info;
        List<ComponentEntry> m_entryList;
        internal Components(RunTimeInfo info, List<ComponentEntry> entryList)
        {
            this.m_info = info;
            this.m_entryList = entryList;
        }


        internal RunTimeInfo RuntimeRequirement { get { return m_info; } }

        /// <summary>
        /// Returns the same list object passed in, so edits through it reach every holder.
        /// </summary>
        internal List<ComponentEntry> ComponentEntryList { get { return m_entryList; } }
    }
}
