/*
 * Once loaded, the plugin polls every loaded SkillDef about once a second for forty passes. For
 * any def whose activation state type name or skillName contains a target string, it clears both
 * sprint flags. The flags are cleared again on every pass, while the instance-ID set only keeps
 * each def to one log line and one count.
 */
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using RoR2.Skills;
using UnityEngine;

namespace DrifterSprintFix
{
    // Allow the configured Drifter skills to fire while sprinting.
    //
    // Matching skill defs (by skillName or activation state type name) get
    // canceledFromSprinting and cancelSprintingOnActivation cleared.
    [BepInPlugin("com.prilavel.driftersprintfix", "Drifter Sprint Fix", "1.3.0")]
    public class DrifterSprintFixPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Entries are matched as case-insensitive substrings, so "MagicBag" alone would already
        /// cover "AimMagicBag".
        /// </summary>
        private static readonly string[] Targets =
            { "Repossess", "TornadoSlam", "EmptyBag", "AimMagicBag", "MagicBag" };

        /// <summary>
        /// Instance IDs of defs already logged; it decides only logging and the total, never
        /// whether flags are cleared.
        /// </summary>
        private readonly HashSet<int> seen = new HashSet<int>();

        private void Awake()
        {
            Logger.LogInfo("Drifter Sprint Fix v1.3.0 loaded");
            StartCoroutine(ScanLoop());
        }

        // State type name, from the activation state's stateType.
        // Falls back to the state's non-public _typeName field if stateType
        // yields nothing.
        private static string GetStateTypeName(SkillDef d)
        {
            string name = "";
            try
            {
                // Any exception here, such as a null activationState, is swallowed and leaves name
                // empty, which triggers the reflection fallback.
                System.Type t = d.activationState.stateType;
                if (t != null) name = t.Name;
            }
            catch { }

            if (string.IsNullOrEmpty(name))
            {
                try
                {
                    object state = d.activationState;
                    // If the field is absent or not a string, name stays empty and the def can
                    // match only by skillName.
                    System.Reflection.FieldInfo f = state.GetType().GetField(
                        "_typeName", System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance);
                    if (f != null) name = f.GetValue(state) as string ?? "";
                }
                catch { }
            }
            return name;
        }

        private static bool IsTarget(string typeName, string skillName)
        {
            for (int j = 0; j < Targets.Length; j++)
            {
                string target = Targets[j];
                // Null or empty names are skipped, so a def with neither name never matches.
                if (!string.IsNullOrEmpty(typeName) &&
                    typeName.IndexOf(target, System.StringComparison.OrdinalIgnoreCase) >= 0) return true;
                if (!string.IsNullOrEmpty(skillName) &&
                    skillName.IndexOf(target, System.StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }

        private IEnumerator ScanLoop()
        {
            int total = 0;
            float elapsed = 0f;
            while (elapsed < 40f)
            {
                // Includes assets not placed in a scene, and later passes pick up defs loaded
                // after startup.
                SkillDef[] defs = Resources.FindObjectsOfTypeAll<SkillDef>();
                if (defs != null)
                {
                    for (int i = 0; i < defs.Length; i++)
                    {
                        SkillDef d = defs[i];
                        if (d == null) continue;

                        string state = GetStateTypeName(d);
                        if (!IsTarget(state, d.skillName)) continue;

                        int key = d.GetInstanceID();
                        bool isNew = !seen.Contains(key);

                        bool changed = false;
                        // Done even for already-seen defs, so a flag set again within the window
                        // is reset on the next pass.
                        if (d.canceledFromSprinting) { d.canceledFromSprinting = false; changed = true; }
                        if (d.cancelSprintingOnActivation) { d.cancelSprintingOnActivation = false; changed = true; }

                        if (isNew)
                        {
                            seen.Add(key);
                            total++;
                            // changed is false when the def's flags were already clear at its
                            // first sighting.
                            Logger.LogInfo("match: skillName=" + d.skillName
                                + " state=" + state + " changed=" + changed);
                        }
                    }
                }

                yield return new WaitForSeconds(1f);
                // elapsed counts passes, not real time, so the window is forty passes plus each
                // scan's own duration.
                elapsed += 1f;
            }

            Logger.LogInfo("Drifter Sprint Fix scan finished: " + total + " skill def(s) handled");
        }
    }
}
