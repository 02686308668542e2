/*
 * Pairs a Login with a list of Models.Version records for a sync exchange.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Models.SyncModels
{
    public class VersionSync
    {
        public Login Login { get; set; }
        public List<Models.Version> Versions { get; set; }
    }
}
