/*
 * Holds one selectable reply in a dialog node: its text, the id of the node it leads to, the
 * trigger actions it runs and the conditions that decide whether it is offered.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable]
public class DialogAnswer
{
    [XmlAttribute("answer")]
    public string answer = string.Empty;

    [XmlAttribute("next")]
    public string nextNodeId = string.Empty;

    [XmlArray("actions")]
    public TriggerAction[] actions;

    [XmlArray("conditions")]
    public Condition[] conditions;

    public DialogAnswer() { }

    public DialogAnswer(string answerText, string nextNode, TriggerAction[] answerActions = null, Condition[] answerConditions = null)
    {
        answer = answerText;
        actions = answerActions;
        nextNodeId = nextNode;
        conditions = answerConditions;
    }

    /// <summary>
    /// This overload leaves nextNodeId at its field default.
    /// </summary>
    public DialogAnswer(string answerText, TriggerAction[] answerActions = null, Condition[] answerConditions = null)
    {
        answer = answerText;
        actions = answerActions;
        conditions = answerConditions;
    }

    /// <summary>
    /// Actions run in array order, and null entries are skipped.
    /// </summary>
    public void InvokeActions()
    {
        if (actions != null)
            foreach (var action in actions)
                if (action != null)
                    action.Invoke();
    }

    /// <summary>
    /// All non-null conditions must pass, checked in order and stopping at the first failure. A
    /// null array passes.
    /// </summary>
    public bool CheckConditions()
    {
        if (conditions != null)
            foreach (var con in conditions)
                if (con != null)
                    if (!con.Check())
                        return false;

        return true;
    }
}
