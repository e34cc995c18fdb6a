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
    /// i indexes the full answers array, including answers hidden by conditions; an out-of-range i
    /// returns empty and runs no actions.
    /// </summary>
    public string GetNextNode(int i)
    {
        if (i < answers.Length && i >= 0)
        {
            answers[i].InvokeActions();
            return answers[i].nextNodeId;
        }

        return string.Empty;
    }

    public void InvokeActions()
    {
        if (actions != null)
            foreach (var action in actions)
                if (action != null)
                    action.Invoke();
    }

    /// <summary>
    /// Only answers whose conditions pass are listed, in their original order.
    /// </summary>
    public string[] GetAnswersList()
    {
        List<string> res = new List<string>();

        foreach (var answer in answers)
            if(answer.CheckConditions())
                res.Add(answer.answer);

        return res.ToArray();
    }
}
