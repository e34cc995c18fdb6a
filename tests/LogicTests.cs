/*
 * Tests the static trigger store Logic.triggers, the Condition and TriggerAction types that read
 * and write it, DialogNode answer filtering and choice, and loading dialogs and quest logs from
 * XML text assets. Every test runs against the same static store, so the constructor replaces it
 * first. Conditions and answers read values that actions set, so each test's order of calls
 * decides what the next assertion sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The trigger store, conditions, actions and dialogs, and their XML (J18).
/// </summary>
public class LogicTests
{
    public LogicTests()
    {
        // xUnit makes a new class instance per test, so every test starts with an empty store
        // rather than values left by earlier tests.
        Logic.triggers = new Logic();
    }

    [Fact]
    public void StoreNotifiesNewNamesAndChangesOnlyAndPushesOnSubscribe()
    {
        var pushed = new List<int>();
        int all = 0;
        // The per-name subscriber receives the current value when it subscribes, even for a name
        // not yet set.
        Logic.Subscribe("fuel", value => pushed.Add(value));
        Logic.Subscribe(() => all++);

        Logic.triggers["fuel"] = 0;
        Logic.triggers["fuel"] = 0;
        Logic.triggers["fuel"] = 3;

        // Pushed values are 0 on subscribe, 0 when the name is first created, nothing for the
        // repeated 0, and 3 for the change. The store-wide subscriber counts only the creation and
        // the change, 2 in all.
        Assert.Equal(new[] { 0, 0, 3 }, pushed);
        Assert.Equal(2, all);
        Assert.Equal(Logic.Trigger.Type.trigger, Logic.triggers.triggerList["fuel"].type);
        // Reading an unknown name gives 0 and does not add it.
        Assert.Equal(0, Logic.triggers["unknown"]);
        Assert.False(Logic.triggers.triggerList.ContainsKey("unknown"));
    }

    [Theory]
    [InlineData("a", Condition.Type.Equal, "3", true)]
    [InlineData("a", Condition.Type.NoneEqual, "3", false)]
    [InlineData("a", Condition.Type.Less, "b", true)]
    [InlineData("a", Condition.Type.LessOrEqual, "3", true)]
    [InlineData("b", Condition.Type.Greater, "a", true)]
    [InlineData("a", Condition.Type.GreaterOrEqual, "4", false)]
    [InlineData("a", Condition.Type.Or, "-1", true)]
    [InlineData("a", Condition.Type.And, "-1", false)]
    [InlineData("a", Condition.Type.Xor, "-1", true)]
    [InlineData("a", Condition.Type.Xor, "b", false)]
    [InlineData("missing", Condition.Type.Equal, "0", true)]
    public void ConditionComparesTriggersAndConstants(string a, Condition.Type type, string b, bool expected)
    {
        // With a = 3 and b = 5, a non-numeric third argument names a trigger (a Less b is 3 < 5)
        // and a numeric one is a constant. Against -1, 3 gives Or true, And false and Xor true,
        // while 3 Xor 5 is false. A missing name reads 0.
        Logic.triggers["a"] = 3;
        Logic.triggers["b"] = 5;
        Assert.Equal(expected, new Condition(a, type, b).Check());
    }

    [Fact]
    public void ActionsSetIncreaseAndDecreaseCreatingUnknownNames()
    {
        // x does not exist, so it starts at 0. Increasing by 4 and decreasing with no amount gives
        // 3.
        new TriggerAction(TriggerAction.Type.IncreaseTrigger, "x", 4).Invoke();
        new TriggerAction(TriggerAction.Type.DecreaseTrigger, "x").Invoke();
        Assert.Equal(3, Logic.triggers["x"]);
        new TriggerAction(TriggerAction.Type.SetTriggerValue, "x", 7).Invoke();
        Assert.Equal(7, Logic.triggers["x"]);
    }

    [Fact]
    public void NodeListsPassingAnswersAndChoiceRunsItsActions()
    {
        // The second answer shows only while grib is 0, and the first answer sets grib to 1.
        var node = new DialogNode()
        {
            answers = new[]
            {
                new DialogAnswer("again", "start", new[] { new TriggerAction(TriggerAction.Type.SetTriggerValue, "grib", 1) }),
                new DialogAnswer("grib", "end", null, new[] { new Condition("grib", Condition.Type.Equal, 0) }),
                new DialogAnswer("not grib", "away"),
            },
            actions = new[] { new TriggerAction(TriggerAction.Type.IncreaseTrigger, "visits") },
        };
        // The node's action increments visits with no amount given, so it reads 1 at the end.
        node.InvokeActions();
        Assert.Equal(new[] { "again", "grib", "not grib" }, node.GetAnswersList());

        // Choosing the first answer sets grib, and the grib answer then drops out of the list.
        Assert.Equal("start", node.GetNextNode(0));
        Assert.Equal(new[] { "again", "not grib" }, node.GetAnswersList());
        // Indexes count visible answers only, so index 1 now means the third answer.
        Assert.Equal("away", node.GetNextNode(1));
        // An index past the visible answers, or -1, gives an empty next-node id.
        Assert.Equal(string.Empty, node.GetNextNode(2));
        Assert.Equal(string.Empty, node.GetNextNode(-1));
        Assert.Equal(1, Logic.triggers["visits"]);
    }

    [Fact]
    public void J18_DialogAndQuestLogReadFromTextAssets()
    {
        // In this XML, type inc or set names the action, con less names the comparison, and a and
        // b are its sides.
        var dialog = Dialog.LoadFromAsset(new TextAsset(
            "<Dialog name=\"talk\"><nodes><DialogNode id=\"start\" quest=\"Who?\">" +
            "<answers><DialogAnswer answer=\"me\" next=\"end\"><actions><TriggerAction type=\"inc\" name=\"met\" value=\"2\" /></actions>" +
            "<conditions><Condition con=\"less\" a=\"met\" b=\"1\" /></conditions></DialogAnswer></answers>" +
            "<actions><TriggerAction type=\"set\" name=\"seen\" value=\"1\" /></actions></DialogNode>" +
            "<DialogNode id=\"end\" quest=\"Bye\" /></nodes></Dialog>"));

        Assert.Equal("talk", dialog.name);
        Assert.Equal("Bye", dialog["end"].question);
        Assert.Empty(dialog["end"].GetAnswersList());
        // A node with no answers lists none, and any index gives an empty id. An unknown id gives
        // null.
        Assert.Equal(string.Empty, dialog["end"].GetNextNode(0));
        Assert.Null(dialog["none"]);
        var start = dialog["start"];
        start.InvokeActions();
        Assert.Equal(1, Logic.triggers["seen"]);
        Assert.Equal(new[] { "me" }, start.GetAnswersList());
        // Choosing the answer runs its inc action, taking met from 0 to 2. Its own condition met <
        // 1 then fails, so the list empties.
        Assert.Equal("end", start.GetNextNode(0));
        Assert.Equal(2, Logic.triggers["met"]);
        Assert.Empty(start.GetAnswersList());

        var log = QuestLog.LoadFromAsset(new TextAsset("<QuestLog><nodes><DialogNode id=\"q1\" quest=\"Find the mushroom\" /></nodes></QuestLog>"));
        // Loading a quest log also makes it the static QuestLog.quests.
        Assert.Same(log, QuestLog.quests);
        Assert.Equal("Find the mushroom", QuestLog.quests["q1"].question);

        // Console output is captured to check the message printed for a missing asset, then
        // restored in finally even if an assertion throws.
        var output = new StringWriter();
        var standardOutput = Console.Out;
        Console.SetOut(output);
        try
        {
            Assert.Null(Dialog.LoadFromAsset(null));
            Assert.Null(QuestLog.LoadFromAsset(null));
        }
        finally
        {
            Console.SetOut(standardOutput);
        }
        // Each null load prints one line and returns null, and the earlier quest log stays in
        // place.
        Assert.Equal("dataAsset not setted\ndataAsset not setted\n", output.ToString());
        Assert.Same(log, QuestLog.quests);
    }
}
