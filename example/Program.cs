// Does the host's part: the game's, BepInEx's and Unity's (see README).
using System;
using System.Linq;
using DrifterSprintFix;
using RoR2.Skills;
using UnityEngine;

// Each argument is name=type, split at the first '='; without '=' the type is null. Flags start
// true so the printout shows what the plugin cleared.
var defs = args.Select(a => a.Split('=', 2)).Select(p => new SkillDef
{
    skillName = p[0],
    activationState = new(p.ElementAtOrDefault(1)),
    canceledFromSprinting = true,
    cancelSprintingOnActivation = true
}).ToList();

new GameObject().AddComponent<DrifterSprintFixPlugin>();
// Steps one-second frames until Engine.Frame reports the scan is done.
while (Engine.Frame(1f)) { }

foreach (SkillDef d in defs)
    Console.WriteLine(d.skillName + " canceledFromSprinting=" + d.canceledFromSprinting
        + " cancelSprintingOnActivation=" + d.cancelSprintingOnActivation);
