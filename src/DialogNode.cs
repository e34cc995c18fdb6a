/*
 * Holds one step of a dialog: a question, the answers that can follow it and actions for the node
 * itself. GetAnswersList and GetNextNode filter answers by their conditions in the same way, so
 * the visible list and the chosen index line up.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable]
public class DialogNode
{
    [XmlAttribute("id")]
    public string id = string.Empty;

    [XmlAttribute("quest")]
    public string question = string.Empty;

    [XmlArray("answers")]
    public DialogAnswer[] answers;

    [XmlArray("actions")]
    public TriggerAction[] actions;
    
    public DialogNode() { }

    /// <summary>
    /// i indexes the answers GetAnswersList shows, those whose conditions pass; an out-of-range i
    /// returns empty and runs no actions.
    /// </summary>
    public string GetNextNode(int i)
    {
        // Conditions are evaluated again here, so the index matches GetAnswersList only if
        // triggers have not changed in between. Example: answers [A failing, B, C] give shown [B,
        // C], and i = 1 picks C.
        DialogAnswer[] shown = answers == null ? new DialogAnswer[0] : Array.FindAll(answers, answer => answer.CheckConditions());
        if (i < shown.Length && i >= 0)
        {
            shown[i].InvokeActions();
            return shown[i].nextNodeId;
        }

        return string.Empty;
    }

    /// <summary>
    /// These are the node's own actions, separate from those of the chosen answer. Nothing in this
    /// class calls this method.
    /// </summary>
    public void InvokeActions()
    {
        if (actions != null)
            foreach (var action in actions)
                if (action != null)
                    action.Invoke();
    }

    /// <summary>
    /// Returns the texts of the answers whose conditions pass, in declaration order.
    /// </summary>
    public string[] GetAnswersList()
    {
        List<string> res = new List<string>();

        if (answers != null)
            foreach (var answer in answers)
                if(answer.CheckConditions())
                    res.Add(answer.answer);

        return res.ToArray();
    }
}
