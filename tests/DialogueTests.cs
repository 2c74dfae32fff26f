/*
 * Checks the dialogue handler and the Chapter1 and Chapter1B story assets directly, without the
 * game's screens. Handler builds a fresh handler that has Chapter1 as its first dialogue and a new
 * game started. The first two tests move between nodes with NextMessage, PreviousMessage,
 * GetNextID and SetConversation, then compare the node reached, its next ID and its type. The
 * theory walks the node graph through Messages, Conversations and Connections.
 */
using System.Collections.Generic;
using SoldeRel.QuantumDialogue;
using UnityEngine;
using Xunit;

/// <summary>
/// The dialogue package's rules, on the story asset as the host reads it (connections come back
/// through QD_KnobDictionary.OnAfterDeserialize).
/// </summary>
public class DialogueTests
{
    static QD_DialogueHandler Handler()
    {
        Engine.Reset();
        QD_DialogueHandler handler = new GameObject("Handler").AddComponent<QD_DialogueHandler>();
        handler.dialogueList.Add(Resources.Load<QD_Dialogue>("Dialogue/Chapter1"));
        // After StartNewGame the handler is at node 0 with an empty history, so the first test
        // calls SetConversation before it reads anything.
        handler.StartNewGame();
        return handler;
    }

    [Fact]
    public void NextFollowsMessagesAndEachOptionOfAChoiceAndPreviousGoesBackAlongThePath()
    {
        QD_DialogueHandler handler = Handler();
        Assert.Equal(0, handler.currentMessageInfo.ID);
        Assert.Empty(handler.PrevIDs);
        handler.SetConversation("Chapter1", true);
        Assert.Equal(new QD_MessageInfo(1, 2, QD_NodeType.Message), handler.currentMessageInfo);
        handler.NextMessage(-1);
        Assert.Equal(2, handler.currentMessageInfo.ID);
        Assert.StartsWith("img005", handler.GetMessage().MessageText);

        // Assigning currentMessageInfo jumps to choice 26 without adding node 2 to PrevIDs, which
        // still holds only 1. The option index picks the output: option 1 leads to node 34 and
        // option 3 to node 12.
        handler.currentMessageInfo = new QD_MessageInfo(26, handler.GetNextID(26), QD_NodeType.Choice);
        Assert.Equal(4, handler.GetChoice().Choices.Count);
        handler.NextMessage(1);
        Assert.Equal(new QD_MessageInfo(34, 35, QD_NodeType.Message), handler.currentMessageInfo);
        handler.PreviousMessage();
        Assert.Equal(QD_NodeType.Choice, handler.currentMessageInfo.Type);
        handler.NextMessage(3);
        Assert.Equal(12, handler.currentMessageInfo.ID);

        // Stepping back twice goes from 12 to the choice and then to node 1, because node 2 never
        // entered the history. That leaves PrevIDs empty.
        handler.PreviousMessage();
        handler.PreviousMessage();
        Assert.Equal(new QD_MessageInfo(1, 2, QD_NodeType.Message), handler.currentMessageInfo);
        Assert.Empty(handler.PrevIDs);
    }

    [Fact]
    public void PastTheLastNodeTheIdIsNegativeAndConversationsKeepOrMoveTheMessage()
    {
        QD_DialogueHandler handler = Handler();
        // Node 176 has no outgoing connection, so GetNextID returns -1, and NextMessage from that
        // node leaves a negative ID.
        Assert.Equal(-1, handler.GetNextID(176));
        handler.currentMessageInfo = new QD_MessageInfo(176, -1, QD_NodeType.Message);
        handler.NextMessage(-1);
        Assert.True(handler.currentMessageInfo.ID < 0);

        handler.currentMessageInfo = new QD_MessageInfo(33, handler.GetNextID(33), QD_NodeType.Message);
        // With false, SetConversation switches to Tunnel at index 1 and keeps node 33. With true
        // it also moves to Tunnel's first message, 159.
        handler.SetConversation("Tunnel", false);
        Assert.Equal(33, handler.currentMessageInfo.ID);
        Assert.Equal("Tunnel", handler.currentConversation.Name);
        Assert.Equal(1, handler.currentConversationIndex);
        handler.SetConversation("Tunnel", true);
        Assert.Equal(159, handler.currentMessageInfo.ID);
    }

    /// <summary>
    /// A gallery replay takes any option of a choice and the failure branch (output 1) of an escape
    /// attempt; every such path from the nodes the folders start at must meet a Game Over first.
    /// </summary>
    [Theory]
    [InlineData("Dialogue/Chapter1", new[] { 33, 159 })]
    [InlineData("Dialogue/Chapter1B", new[] { 24, 120, 409, 326 })]
    public void EveryPathOfAGalleryReplayReachesAGameOverBeforeTheEndOrAChapter(string asset, int[] starts)
    {
        QD_Dialogue dialogue = Resources.Load<QD_Dialogue>(asset);
        // This is a depth-first walk: seen stops loops, and a Game Over node ends its path without
        // its outputs being followed.
        Stack<int> next = new Stack<int>(starts);
        HashSet<int> seen = new HashSet<int>();
        while (next.Count > 0)
        {
            int id = next.Pop();
            string text = dialogue.Messages.Find(m => m.ID == id)?.MessageText ?? "";
            if (!seen.Add(id) || text == "Game Over") { continue; }
            Assert.False(text == "End" || text.StartsWith("Chapter"), asset + " reaches " + text + " at " + id);
            // Substring(12) removes the "Conversation" prefix to get the name, and the walk
            // continues at that conversation's FirstMessage instead of the node's outputs.
            if (text.StartsWith("Conversation")) { next.Push(dialogue.Conversations.Find(c => c.Name == text.Substring(12)).FirstMessage); continue; }
            Assert.True(dialogue.Connections.ContainsKey(id), asset + " stops at " + id);
            List<int> outputs = dialogue.Connections.Get(id);
            // For an escape attempt, only output 1 of the node at its first output is followed.
            if (text.StartsWith("EscapeAttempt")) { next.Push(dialogue.Connections.Get(outputs[0])[1]); }
            else { outputs.ForEach(next.Push); }
        }
    }
}
