using System;
using System.Collections.Generic;

namespace EliteEquipment.Casters
{
    /// <summary>
    /// Runs a caster step on its own: a failure reports once per place and the rest of the game
    /// carries on without it.
    /// </summary>
    public static class CasterSafe
    {
        /// <summary>
        /// Keyed by place only, so a second, different failure at the same place is not logged.
        /// </summary>
        private static readonly HashSet<string> reported = new HashSet<string>();

        public static void Run(string where, Action action)
        {
            try { action(); } catch (Exception e) { Report(where, e); }
        }

        public static void Run<TArg>(string where, Action<TArg> action, TArg arg)
        {
            try { action(arg); } catch (Exception e) { Report(where, e); }
        }

        public static T Run<T>(string where, Func<T> func)
        {
            // On failure this returns default(T), which is null for reference types, so callers
            // must allow for it.
            try { return func(); } catch (Exception e) { Report(where, e); return default(T); }
        }

        private static void Report(string where, Exception e)
        {
            if (!reported.Add(where)) { return; }
            Plugin.Log.LogError("EliteEquipment: casters, " + where + " failed (reported once): " + e);
        }
    }
}
