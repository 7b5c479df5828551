/*
 * Exposes one remotable object through which callers request export, data-load, fix, member-delete
 * and purge operations, while the hosting side does the work by subscribing handlers to the
 * matching events. Each public method forwards its arguments to the corresponding delegate field
 * and passes back that handler's results. When nothing is subscribed, it returns fixed defaults
 * instead. The host therefore has to attach handlers before clients call in, or calls do nothing
 * or report -1. Event subscription is serialized per instance, and the remoting lease is made
 * unlimited so the proxy stays usable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace AlrorixImportRemoting
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote callers hold a proxy to this instance rather
    /// than a copy, so subscribed handlers run where the object lives.
    /// </summary>
    public class AlrorixImportRemoting : MarshalByRefObject
    {
        // StartExport
        public delegate int dRunExport(string mapping_file);
        /// <summary>
        /// Backing field for runExport. It is null until a handler is added and becomes null again
        /// once the last one is removed, which is what the public methods test for.
        /// </summary>
        private dRunExport runExportHandler;

        // AddExport
        public delegate void dAddExport(string mapping_file);
        private dAddExport addExportHandler;

        // DeleteExport
        public delegate void dDeleteExport(string mapping_file);
        private dDeleteExport deleteExportHandler;

        // UpdateExport
        public delegate void dUpdateExport(string mapping_file);
        private dUpdateExport updateExportHandler;

        // GetProgress
        public delegate void dGetProgress(int ind, bool stop, out int cur, out int max, out string error);
        private dGetProgress getProgressHandler;


        // LoadEBdata
        public delegate void dLoadEBData(string mapping_file, out int cerror, out int cok, out int cerrord, out int cokd, out string error);
        private dLoadEBData loadEBDataHandler;

        // FixEBdata
        public delegate void dFixEBData(string mapping_file, Dictionary<string, string> ids, out int cerror, out int cok, out int cerrord, out int cokd, out string error);
        private dFixEBData fixEBDataHandler;

        // DeleteMembers
        public delegate int dDeleteMembers(string mapping_file);
        private dDeleteMembers deleteMembersHandler;

        // Purge
        public delegate void dPurge(string mapping_file, List<string> ids, out int cerror, out int cok, out string error);
        private dPurge purgeHandler;

        public event dRunExport runExport
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // cannot lose a handler during the read-combine-write of += or -=.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.runExportHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.runExportHandler -= value; }
        }

        public event dAddExport addExport
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.addExportHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.addExportHandler -= value; }
        }

        public event dDeleteExport deleteExport
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.deleteExportHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.deleteExportHandler -= value; }
        }

        public event dUpdateExport updateExport
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.updateExportHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.updateExportHandler -= value; }
        }

        public event dGetProgress getProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.getProgressHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.getProgressHandler -= value; }
        }

        public event dLoadEBData loadEBData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.loadEBDataHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.loadEBDataHandler -= value; }
        }

        public event dFixEBData fixEBData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.fixEBDataHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.fixEBDataHandler -= value; }
        }

        public event dDeleteMembers deleteMembers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.deleteMembersHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.deleteMembersHandler -= value; }
        }

        public event dPurge purge
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.purgeHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.purgeHandler -= value; }
        }

        /// <summary>
        /// Returns -1 when no handler is subscribed. With several handlers attached, all run in
        /// order and only the last one's return value comes back.
        /// </summary>
        public int StartExport(string mapping_file)
        {
            return (runExportHandler != null) ? runExportHandler(mapping_file) : -1;
        }

        /// <summary>
        /// With no subscriber this is a silent no-op; the caller gets no signal that nothing
        /// happened.
        /// </summary>
        public void AddExport(string mapping_file)
        {
            if (addExportHandler != null)
                addExportHandler(mapping_file);
        }

        public void DeleteExport(string mapping_file)
        {
            if (deleteExportHandler != null)
                deleteExportHandler(mapping_file);
        }

        public void UpdateExport(string mapping_file)
        {
            if (updateExportHandler != null)
                updateExportHandler(mapping_file);
        }

        public void GetProgress(int ind, bool stop, out int cur, out int max, out string error)
        {
            // Out parameters must be assigned before the conditional call, so 0, 0 and an empty
            // string are what the caller receives when no handler is attached.
            cur = 0;
            max = 0;
            error = "";
            // If several handlers are subscribed, each overwrites the outs in turn, so the caller
            // sees the last handler's values.
            if (getProgressHandler != null)
                getProgressHandler(ind, stop, out cur, out max, out error);
        }

        public void LoadEBData(string mapping_file, out int cerror, out int cok, out int cerrord, out int cokd, out string error)
        {
            // Same default pattern as GetProgress: all four counters start at 0 and error at an
            // empty string, which is the result when loadEBData has no subscriber.
            cerror = 0;
            cok = 0;
            cerrord = 0;
            cokd = 0;
            error = "";
            if (loadEBDataHandler != null)
                loadEBDataHandler(mapping_file, out cerror, out cok, out cerrord, out cokd, out error);
        }

        /// <summary>
        /// The ids dictionary is passed through untouched; only the handler decides what it means
        /// and how it is used.
        /// </summary>
        public void FixEBData(string mapping_file, Dictionary<string, string> ids, out int cerror, out int cok, out int cerrord, out int cokd, out string error)
        {
            cerror = 0;
            cok = 0;
            cerrord = 0;
            cokd = 0;
            error = "";
            if (fixEBDataHandler != null)
                fixEBDataHandler(mapping_file, ids, out cerror, out cok, out cerrord, out cokd, out error);
        }

        /// <summary>
        /// Follows the StartExport convention of -1 for "no handler", so a real handler's result
        /// can be told apart only if it never returns -1 itself.
        /// </summary>
        public int DeleteMembers(string mapping_file)
        {
            return deleteMembersHandler != null ? deleteMembersHandler(mapping_file) : -1;
        }

        /// <summary>
        /// Both counters default to 0 and error to an empty string when purge has no subscriber.
        /// </summary>
        public void Purge(string mapping_file, List<string> ids, out int cerror, out int cok, out string error)
        {
            cerror = 0;
            cok = 0;
            error = "";
            if (purgeHandler != null)
                purgeHandler(mapping_file, ids, out cerror, out cok, out error);
        }

        /// <summary>
        /// Returning null gives this object an infinite lease, so the remoting runtime does not
        /// disconnect it after an idle period and existing proxies keep working.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
