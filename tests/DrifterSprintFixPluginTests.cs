/*
 * Checks the sprint-fix plugin by creating SkillDefs with both sprint flags set, adding the plugin
 * to a GameObject and stepping one-second frames until Engine.Frame returns false. Console output
 * is captured so each test can check the log: the loaded banner, one match line per cleared def
 * and the closing summary.
 */
using System;
using System.IO;
using System.Linq;
using RoR2.Skills;
using UnityEngine;
using Xunit;

namespace DrifterSprintFix.Tests;

/// <summary>
/// Gives the FixSlam def a state type that resolves, which the log then shows by its short name.
/// </summary>
public class TornadoSlam { }

// Loaded defs stay loaded across tests, so each test uses defs and log lines of its own.
public class DrifterSprintFixPluginTests
{
    /// <summary>
    /// A null typeName leaves the state empty, which is logged as "state=".
    /// </summary>
    private static SkillDef Def(string skillName, string typeName = null) => new SkillDef
    {
        skillName = skillName,
        activationState = new(typeName),
        canceledFromSprinting = true,
        cancelSprintingOnActivation = true
    };

    private static (bool, bool) Flags(SkillDef d) => (d.canceledFromSprinting, d.cancelSprintingOnActivation);

    private static int Lines(string log, string text) => log.Split('\n').Count(l => l.Contains(text));

    // Adds the plugin as BepInEx does, then runs one-second frames until the scan ends,
    // calling atSecond before the first and after each; returns the log.
    private static string Run(Action<int> atSecond)
    {
        var log = new StringWriter();
        // The plugin logs to Console, so this captures every line the run prints.
        Console.SetOut(log);
        new GameObject().AddComponent<DrifterSprintFixPlugin>();
        int second = 0;
        do atSecond(second++); while (Engine.Frame(1f));
        return log.ToString();
    }

    [Fact]
    public void AwakeLogsLoadedAndStartsScan()
    {
        SkillDef d = Def("LoadRepossess");
        var atStart = (true, true);
        // At s == 0 no frame has run, so cleared flags here show the first pass runs when the
        // component is added.
        string log = Run(s => { if (s == 0) atStart = Flags(d); });

        Assert.StartsWith("[Info   :Drifter Sprint Fix] Drifter Sprint Fix v1.3.0 loaded" + Environment.NewLine, log);
        Assert.Equal((false, false), atStart);
    }

    [Fact]
    public void ClearsTargetsOnlyAndLogsEachMatchOnce()
    {
        // Matching is case-insensitive and can come from the skill name or from the state type
        // name.
        SkillDef[] targets = { Def("FixEmptyBag"), Def("FixSlam", "DrifterSprintFix.Tests.TornadoSlam"),
            Def("FixAim", "EntityStates.Drifter.aimMAGICbag"), Def("fixREPOSSESS") };
        SkillDef other = Def("FixFirePistol", "EntityStates.Commando.FirePistol");
        string log = Run(s => { });

        Assert.All(targets, d => Assert.Equal((false, false), Flags(d)));
        Assert.Equal((true, true), Flags(other));
        foreach (string match in new[] { "FixEmptyBag state=", "FixSlam state=TornadoSlam",
            "FixAim state=EntityStates.Drifter.aimMAGICbag", "fixREPOSSESS state=" })
            Assert.Equal(1, Lines(log, "match: skillName=" + match + " changed=True"));
        Assert.DoesNotContain("FixFirePistol", log);
    }

    [Fact]
    public void KeepsScanningForFortyPassesThenLogsSummary()
    {
        SkillDef early = Def("ScanRepossess"), late = null, afterLastPass = null;
        string log = Run(s =>
        {
            if (s == 5) late = Def("ScanLateMagicBag");
            // Resetting early shows later passes clear a def again, yet it is logged only once.
            if (s == 10) early.canceledFromSprinting = early.cancelSprintingOnActivation = true;
            // Created after the thirty-ninth frame, past the last pass, so its flags stay set.
            if (s == 39) afterLastPass = Def("ScanAfterTornadoSlam");
        });

        Assert.Equal((false, false), Flags(early));
        Assert.Equal((false, false), Flags(late));
        Assert.Equal((true, true), Flags(afterLastPass));
        Assert.Equal(1, Lines(log, "skillName=ScanRepossess"));
        // The summary count must equal the number of match lines.
        Assert.EndsWith("Drifter Sprint Fix scan finished: " + Lines(log, "match:") + " skill def(s) handled"
            + Environment.NewLine, log);
    }
}
