/*
 * Tests the shared Messenger.Default. Observers and actions registered for a message type receive
 * what is sent until they are unregistered, and registering an observer's own method does not keep
 * it alive. Unregistering by type removes only that type's observers. Providers answer typed
 * requests, one provider per pair of types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Welvidor.WPFAPI.Message;
using Xunit;

namespace Welvidor.WPFAPI.Tests;

// The messenger. All tests of Messenger.Default stay in this class, so they don't run in parallel.
public class MessengerTests
{
    class TextObserver : Message.IObserver<GenericMessage<string>>
    {
        public List<string> Received { get; } = [];
        public void HandleMessage(GenericMessage<string> msg) => Received.Add(msg.Content);
    }

    /// <summary>
    /// Adds an offset to the length, so a replaced provider and the original give different
    /// results.
    /// </summary>
    class LengthProvider(int offset) : IProvider<int, string>
    {
        public int Provide(string o) => o.Length + offset;
    }

    class ObservingLengthProvider : TextObserver, IProvider<int, string>
    {
        public int Provide(string o) => o.Length;
    }

    [Fact]
    public void Send_ReachesObserversAndActionsOfThatMessageType_UntilUnregistered()
    {
        var observer = new TextObserver();
        var numbers = new List<int>();
        Messenger.Default.Register(observer);
        // The action is registered with the observer as its recipient, so unregistering the
        // observer drops it too.
        Messenger.Default.Register<GenericMessage<int>>(observer, m => numbers.Add(m.Content));

        Messenger.Default.Send(new GenericMessage<string>(this, "hello"));
        Messenger.Default.Send(new GenericMessage<int>(this, 42));
        Messenger.Default.UnRegister(observer);
        Messenger.Default.Send(new GenericMessage<string>(this, "gone"));
        Messenger.Default.Send(new GenericMessage<int>(this, 7));

        // Only messages sent before UnRegister arrive, and each reaches only handlers of its own
        // type.
        Assert.Equal(["hello"], observer.Received);
        Assert.Equal([42], numbers);
    }

    [Fact]
    public void RegisteringAnObserversOwnMethod_StillLetsTheObserverBeCollected()
    {
        var observer = RegisterOwnMethodAndSend();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        Assert.False(observer.IsAlive);
    }

    /// <summary>
    /// Kept out of line so the observer is referenced only from this frame and nothing in the
    /// caller keeps it reachable.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    WeakReference RegisterOwnMethodAndSend()
    {
        var observer = new TextObserver();
        Messenger.Default.Register<GenericMessage<string>>(observer, observer.HandleMessage);
        Messenger.Default.Send(new GenericMessage<string>(this, "held"));
        Assert.Equal(["held"], observer.Received);
        return new WeakReference(observer);
    }

    [Fact]
    public void UnRegisterByType_RemovesObserversOfThatTypeOnly()
    {
        var observer = new TextObserver();
        var other = new List<string>();
        Messenger.Default.Register(observer);
        Messenger.Default.Register<GenericMessage<string>>(other, m => other.Add(m.Content));

        // Removes TextObserver instances only; the action registered with a list as recipient
        // still gets "x".
        Messenger.Default.UnRegister<TextObserver>();
        Messenger.Default.Send(new GenericMessage<string>(this, "x"));
        Messenger.Default.UnRegister(other);

        Assert.Empty(observer.Received);
        Assert.Equal(["x"], other);
    }

    [Fact]
    public void TryRequest_AsksTheProviderOfThoseTypes_OnlyOneAtATime()
    {
        Assert.False(Messenger.Default.TryRequest<int, string>("abc", out _));

        Messenger.Default.Register(new LengthProvider(0));
        // A second provider for the same type pair is refused unless overWrite is set.
        Assert.Throws<InvalidOperationException>(() => Messenger.Default.Register(new LengthProvider(100)));
        Assert.True(Messenger.Default.TryRequest<int, string>("abc", out var length));
        Assert.False(Messenger.Default.TryRequest<string, int>(1, out _));

        Messenger.Default.Register(new LengthProvider(100), overWrite: true);
        Assert.True(Messenger.Default.TryRequest<int, string>("abc", out var replaced));

        // Unregistering with a new instance still removes the registered provider for that type
        // pair.
        Messenger.Default.UnRegister(new LengthProvider(0));
        Assert.False(Messenger.Default.TryRequest<int, string>("abc", out _));

        var observing = new ObservingLengthProvider();
        // Explicit type arguments register the observing class as the provider of int from string.
        Messenger.Default.Register<int, string>(observing);
        Assert.True(Messenger.Default.TryRequest<int, string>("abcd", out var observed));
        Messenger.Default.UnRegister<int, string>(observing);
        // Checking values only after UnRegister means a failed check cannot leave a provider in
        // the shared messenger.
        Assert.Equal(4, observed);
        Assert.Equal(3, length);
        Assert.Equal(103, replaced);
    }
}
