/*
 * Stores one workflow's breakpoints, keyed by its server object, as both item keys and item
 * identities.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Services.Breakpoints
{
    public class BreakpointInfo
    {
        public Guid FlowServerObjectIdentifier { get; set; }
        public List<Guid> ImageItemsKeys { get; set; }
        public List<string> ImageItemsIdentities { get; set; }
    }
}
