/*
 * Shows a dialog tree one node at a time: the question goes to questionLabel, each answer to a
 * button panel, and SelectAnswer moves to the node the chosen answer leads to. OnShow builds a
 * fixed one-node dialog and starts it from its first node every time the screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogUI : BaseUI
{
	[SerializeField] private Text questionLabel;

	private Dialog currentDialog = null;
	private DialogNode currentNode = null;

	[SerializeField] Button[] answerPanels = new Button[6];
	[SerializeField] Text[] answerLabels = new Text[6];

	public void SelectAnswer(int select)
	{
		if (currentNode != null)
		{
			// The next node comes from the dialog's indexer with what GetNextNode returns; if that
			// is null, SetDialogContent does nothing and the old text stays.
			currentNode = currentDialog[currentNode.GetNextNode(select)];
			SetDialogContent(currentNode);
		}
	}

	void SetDialogContent(string question, string[] answers)
	{
		if (questionLabel)
		{
			questionLabel.text = question.Replace("з", "3");
		}

		// Panels beyond the answer count are hidden and answers beyond the panel count are
		// dropped, e.g. with 3 answers and 6 panels, panels 0-2 show and 3-5 are hidden.
		for (int i = 0; i < answerPanels.Length; i++)
		{
			if (answerPanels[i] != null)
			{
				if (i < answers.Length)
				{
					answerPanels[i].gameObject.SetActive(true);
					if (answerLabels[i] != null)
					{
						answerLabels[i].text = answers[i].Replace("з", "3");
					}
				}
				else
				{
					answerPanels[i].gameObject.SetActive(false);
				}
			}
		}
	}

	void SetDialogContent(DialogNode node)
	{
		if (node != null)
		{
			node.InvokeActions();
			SetDialogContent(node.question, node.GetAnswersList());
		}
	}

	void SetDialog(Dialog newDialog)
	{
		currentDialog = newDialog;
		currentNode = newDialog.nodes[0];
		if (currentNode != null)
		{
			SetDialogContent(currentNode);
		}
	}

	protected override void OnShow()
	{
		Dialog newDialog = new Dialog();
		DialogNode node = new DialogNode();
		node.id = "start";
		node.question = "Привет, ты кто?";
		node.answers = new DialogAnswer[]
		{
			new DialogAnswer(){answer = "заново", nextNodeId = "start", actions = new TriggerAction[]{new TriggerAction(TriggerAction.Type.SetTriggerValue, "grib", 1)}},
			new DialogAnswer(){answer = "Я гриб", nextNodeId = "end", conditions = new Condition[]{new Condition("grib", Condition.Type.Equal, 0)}},
			new DialogAnswer(){answer = "Я не гриб", nextNodeId = "end"}
		};
		node.actions = new TriggerAction[]
		{
			new TriggerAction(TriggerAction.Type.SetTriggerValue, "end", 1)
		};

		newDialog.nodes.Add(node);

		if (newDialog != null)
		{
			SetDialog(newDialog);
		}
	}
}
