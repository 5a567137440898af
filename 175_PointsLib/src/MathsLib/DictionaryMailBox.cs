/*
 * Wraps a mailbox processor as a keyed store. Die and SetValue queue a message and return without
 * waiting, while AskValue blocks until the reply brings back an optional value.
 */
using System;
using Builders;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace MathsLib;

[Serializable]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public class DictionaryMailBox<a, b>
{
    internal FSharpMailboxProcessor<DictionaryMessage<a, b>> processor;
    public void Die()
    {
        processor.Post(DictionaryMessage<a, b>.Die);
    }

    /// <summary>
    /// PostAndReply waits for the processor's answer, Some value or None, and the null argument
    /// passes no timeout.
    /// </summary>
    public FSharpOption<b> AskValue(a voxel)
    {
        return processor.PostAndReply(new ValueHolderAgent.AskValueFactory<a, b>(voxel), null);
    }

    public void SetValue(a voxel, b value)
    {
        processor.Post(DictionaryMessage<a, b>.NewSetValue(voxel, value));
    }
}
