/*
 * Checks four core services without a scene. The shared EventBus must deliver posted events only
 * to subscribed listeners, even when one listener unsubscribes itself during delivery. Context
 * must fill [Inject] properties and refuse unregistered types. InMemorySecureFile must round-trip
 * a file through encryption, and UserProfile must apply its premium access rules. The event tests
 * unsubscribe their listeners before finishing, so none stays registered on the singleton bus for
 * other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Exceptions;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Utilities.Annotations;
using Xunit;

namespace briraTix.Tests
{
	public class AppCoreTests
	{
		class Listener : IEventListener<OnSendLibraryEntries>
		{
			/// <summary>
			/// Counts deliveries, so a test can tell how many posts reached this listener.
			/// </summary>
			public int Count;

			public void HandleEvent(OnSendLibraryEntries message)
			{
				Count++;
			}
		}

		public class Consumer
		{
			[Inject]
			public OnSendLegalText OnSendLegalText { get; internal set; }
		}

		class Unregistered
		{
		}

		/// <summary>
		/// Registers Consumer as a singleton and OnSendLegalText as an event type; any other type,
		/// such as Unregistered, is unknown to this context.
		/// </summary>
		class TestContext : Context
		{
			public TestContext()
			{
				AddSingleton<Consumer>();
				AddEvent<OnSendLegalText>();
			}
		}

		[Fact]
		public void PostedEventReachesListenerUntilUnsubscribed()
		{
			var listener = new Listener();
			EventBus.Instance.Subscribe(listener);
			EventBus.Instance.PostEvent(new OnSendLibraryEntries());
			EventBus.Instance.Unsubscribe(listener);
			// This post comes after unsubscribing, so a count of 1 proves it was not delivered.
			EventBus.Instance.PostEvent(new OnSendLibraryEntries());

			Assert.Equal(1, listener.Count);
		}

		[Fact]
		public void ContextFillsInjectedEventsAndRefusesUnregisteredTypes()
		{
			var context = new TestContext();

			Consumer consumer = context.Create<Consumer>();

			Assert.NotNull(consumer.OnSendLegalText);
			// Creating the event type again returns the very instance injected into Consumer, and
			// GetInstance returns the Consumer already created, so both registrations share one
			// object per context.
			Assert.Same(context.Create<OnSendLegalText>(), consumer.OnSendLegalText);
			Assert.Same(consumer, context.GetInstance<Consumer>());
			Assert.Throws<TypeNotRegistered>(() => context.Create<Unregistered>());
		}

		[Fact]
		public void SongFileIsStoredEncryptedAndDecryptsBack()
		{
			// Each byte is i * 7 truncated to a byte; for example 37 * 7 = 259 gives 3, so the
			// data is not uniform.
			byte[] song = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

			byte[] stored = InMemorySecureFile.EncryptFile(song);

			// Skips the first 16 stored bytes and checks that the next 1000 differ from the song,
			// so the test fails if the song sits there in plain form.
			Assert.False(stored.Skip(16).Take(song.Length).SequenceEqual(song));
			Assert.Equal(song, InMemorySecureFile.DecryptFile(stored));
		}

		[Fact]
		public void PremiumSongsNeedAnActivePremiumSubscriptionUnexpiredWhenOffline()
		{
			// The subscription is active (status 1) but expired three days ago. Its reference
			// "Premium" is found by the lowercase "premium", so the lookup ignores case.
			var expired = new UserSubscription { reference = "Premium", status = 1, expiration_date = DateTime.Now.AddDays(-3) };
			var user = new UserProfile { TestUserFlag = 1, ListUserSubscription = new List<UserSubscription> { expired } };

			Assert.Same(expired, user.GetLatestActiveSubscription("premium"));
			// For this test user, passing true still grants access through the expired
			// subscription. Passing false refuses it until the expiration date is moved three days
			// ahead.
			Assert.True(user.HasAcessToPremiumSongs(true));
			Assert.False(user.HasAcessToPremiumSongs(false));

			expired.expiration_date = DateTime.Now.AddDays(3);
			Assert.True(user.HasAcessToPremiumSongs(false));

			// Status 0 makes the subscription inactive, so the lookup gives null and access is
			// refused even with true.
			expired.status = 0;
			Assert.Null(user.GetLatestActiveSubscription("Premium"));
			Assert.False(user.HasAcessToPremiumSongs(true));
		}

		class LeavingListener : IEventListener<OnSendLibraryEntries>
		{
			public void HandleEvent(OnSendLibraryEntries message)
			{
				// Unsubscribes from inside HandleEvent, while the bus is still delivering the same
				// event.
				EventBus.Instance.Unsubscribe(this);
			}
		}

		[Fact]
		public void ListenerLeavingDuringAnEventLetsTheOthersHearIt()
		{
			var staying = new Listener();
			EventBus.Instance.Subscribe(new LeavingListener());
			EventBus.Instance.Subscribe(staying);
			// Posted once after both subscribe. The staying listener must still count it, although
			// the other one leaves while the event is being delivered.
			EventBus.Instance.PostEvent(new OnSendLibraryEntries());
			EventBus.Instance.Unsubscribe(staying);

			Assert.Equal(1, staying.Count);
		}
	}
}
