/*
 * Keeps the subscriber lists for the connector's response notifications and lets callers fire
 * them. Each notification has a private event whose add and remove swap a delegate field with a
 * compare-and-exchange retry loop, so concurrent subscriptions need no lock. A public event routes
 * through that private one and removes a handler before adding it, so subscribing an already
 * present handler does not add a second copy. Each Raise method checks the backing field and, when
 * it is not null, invokes the handlers with the given sender on the calling thread. The
 * restore-document notification follows the same remove-then-add rule but goes through its own
 * member rather than one of the fields declared here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using FenroDorCommons;
using System.Windows.Controls;
using DorteVan;
using FenroDorCommons.Interfaces;

namespace DorteVan
{
	public partial class FenroDorJsonConnector : FenroDorCommons.Interfaces.IMangoDataService, IDisposable
	{
		// Invocation lists behind the lock-free events below.
		private FenroDorJsonConnector.NotifyShareRoleResponseEvent yw;
		/// <summary>
		/// Backs the get-team-all events; like the other fields in this block it is null until a
		/// first handler is added and goes back to null when the last one is removed.
		/// </summary>
		private FenroDorJsonConnector.NotifyGetTeamAllResponseEvent yx;
		private FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent yy;
		private FenroDorJsonConnector.NotifyGetUserInfoResponseEvent yz;
		/// <summary>
		/// A separate list from yz, so handlers on the plain user-info event are not called when
		/// the CS variant is raised, and the other way round.
		/// </summary>
		private FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent za;
		private FenroDorJsonConnector.NotifyChangePasswordResponseEvent zb;
		private FenroDorJsonConnector.NotifyStartNewConversationResponseEvent zc;
		private FenroDorJsonConnector.NotifySetProfileResponseEvent zd;
		private FenroDorJsonConnector.NotifyGetProfileDateResponseEvent ze;
		/// <summary>
		/// Backs the PS variant of the profile-date notification; ze holds the other variant.
		/// </summary>
		private FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent zf;
		private FenroDorJsonConnector.NotifyRenameConversationResponseEvent zg;
		private FenroDorJsonConnector.NotifyRemoveMembersResponseEvent zh;
		private FenroDorJsonConnector.NotifyAddMembersResponseEvent zi;
		private FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent zj;
		/// <summary>
		/// Backs SetMemberSettingEvent, whose delegate name, unlike the others in this block, has
		/// no Response suffix.
		/// </summary>
		private FenroDorJsonConnector.NotifySetMemberSettingEvent zk;
		private FenroDorJsonConnector.NotifyLeaveConversationResponseEvent zl;
		/// <summary>
		/// Updated by the adhoc-conversation accessors at the end of this block.
		/// </summary>
		private FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent zm;

		/// <summary>
		/// Exposes the restore-document notification with the same one-copy subscription rule as
		/// the public events below.
		/// </summary>
		public event FenroDorJsonConnector.NotifyRestoreDocumentVerResponseEvent RestoreDocumentVerResponseEvent{
			add {
				// Removing first means re-subscribing does nothing extra: with [A] subscribed,
				// adding A again removes it to give an empty list and then adds it back, leaving
				// [A] rather than [A, A].
				this._RestoreDocumentVerResponseEvent -= value;
				this._RestoreDocumentVerResponseEvent += value;
			}
			// Removes one occurrence; removing a handler that was never added leaves the list as
			// it was and throws nothing.
			remove {
				this._RestoreDocumentVerResponseEvent -= value;
			}
		}
		/// <summary>
		/// Calls every subscribed handler in order with the given sender before returning, and does
		/// nothing when there are no subscribers.
		/// </summary>
		public void RaiseRestoreDocumentVerResponseEvent(object sender)
		{
			if (this._RestoreDocumentVerResponseEvent != null)
			{
				// An exception thrown by a handler leaves this method at once, so handlers later
				// in the list are not called.
				this._RestoreDocumentVerResponseEvent(sender);
			}
		}

		/// <summary>
		/// Private event holding the lock-free add and remove over yw; callers reach it through the
		/// public ShareRoleResponseEvent below.
		/// </summary>
		private event FenroDorJsonConnector.NotifyShareRoleResponseEvent _ShareRoleResponseEvent{
			add {
				// Snapshot of the current list, null when there are no subscribers;
				// Delegate.Combine(null, value) then yields value on its own.
				FenroDorJsonConnector.NotifyShareRoleResponseEvent notifyShareRoleResponseEvent = this.yw;
				FenroDorJsonConnector.NotifyShareRoleResponseEvent notifyShareRoleResponseEvent2;
				do {
					// Records which list this attempt started from, so the exchange can tell
					// whether another thread changed yw in between.
					notifyShareRoleResponseEvent2 = notifyShareRoleResponseEvent;
					// Delegate lists are immutable, so Combine builds a new list with value
					// appended at the end and leaves the snapshot untouched.
					FenroDorJsonConnector.NotifyShareRoleResponseEvent value2 = (FenroDorJsonConnector.NotifyShareRoleResponseEvent)Delegate.Combine(notifyShareRoleResponseEvent2, value);
					// CompareExchange stores value2 only if yw still holds the snapshot, and
					// returns what yw held; for example, with yw at [A] this thread builds [A, B],
					// but if another thread stored [A, C] first, yw stays [A, C] and that list
					// comes back.
					notifyShareRoleResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyShareRoleResponseEvent>(ref this.yw, value2, notifyShareRoleResponseEvent2);
				}
				while (notifyShareRoleResponseEvent != notifyShareRoleResponseEvent2);
			}
			remove {
				// Removal follows the same snapshot, build and exchange steps as add, so an add
				// racing with it is retried rather than lost.
				FenroDorJsonConnector.NotifyShareRoleResponseEvent notifyShareRoleResponseEvent = this.yw;
				FenroDorJsonConnector.NotifyShareRoleResponseEvent notifyShareRoleResponseEvent2;
				do {
					notifyShareRoleResponseEvent2 = notifyShareRoleResponseEvent;
					// Delegate.Remove drops the last occurrence of value; it returns the snapshot
					// unchanged when value is absent and null when value was the only handler.
					FenroDorJsonConnector.NotifyShareRoleResponseEvent value2 = (FenroDorJsonConnector.NotifyShareRoleResponseEvent)Delegate.Remove(notifyShareRoleResponseEvent2, value);
					notifyShareRoleResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyShareRoleResponseEvent>(ref this.yw, value2, notifyShareRoleResponseEvent2);
				}
				while (notifyShareRoleResponseEvent != notifyShareRoleResponseEvent2);
			}
		}
		/// <summary>
		/// Public face of the share-role notification: handlers subscribe here, and the private
		/// event performs the list swap.
		/// </summary>
		public event FenroDorJsonConnector.NotifyShareRoleResponseEvent ShareRoleResponseEvent{
			add {
				// Drops any earlier copy before adding, so subscribing a handler again moves it to
				// the end: [A, B] plus A becomes [B] and then [B, A].
				this._ShareRoleResponseEvent -= value;
				this._ShareRoleResponseEvent += value;
			}
			// Removes one occurrence through the private event; unsubscribing an unknown handler
			// changes nothing.
			remove {
				this._ShareRoleResponseEvent -= value;
			}
		}
		/// <summary>
		/// Public, so code outside the class can fire the share-role notification; sender is passed
		/// unchanged to each handler.
		/// </summary>
		public void RaiseShareRoleResponseEvent(object sender)
		{
			// With no subscribers yw is null and the call is skipped, so raising with nobody
			// listening does nothing.
			if (this.yw != null)
			{
				// Handlers run synchronously on the caller's thread in subscription order.
				this.yw(sender);
			}
		}

		/// <summary>
		/// Same compare-and-exchange subscription as the share-role accessors, applied to yx.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetTeamAllResponseEvent _GetTeamAllResponseEvent{
			add {
				// Starts from the list as it is now; another thread may replace it before the
				// exchange below.
				FenroDorJsonConnector.NotifyGetTeamAllResponseEvent notifyGetTeamAllResponseEvent = this.yx;
				FenroDorJsonConnector.NotifyGetTeamAllResponseEvent notifyGetTeamAllResponseEvent2;
				do {
					notifyGetTeamAllResponseEvent2 = notifyGetTeamAllResponseEvent;
					FenroDorJsonConnector.NotifyGetTeamAllResponseEvent value2 = (FenroDorJsonConnector.NotifyGetTeamAllResponseEvent)Delegate.Combine(notifyGetTeamAllResponseEvent2, value);
					// Publishes the new list only if yx is unchanged, so when two threads add at
					// once, both handlers end up in the list, one of them after a retry.
					notifyGetTeamAllResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetTeamAllResponseEvent>(ref this.yx, value2, notifyGetTeamAllResponseEvent2);
				}
				while (notifyGetTeamAllResponseEvent != notifyGetTeamAllResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetTeamAllResponseEvent notifyGetTeamAllResponseEvent = this.yx;
				FenroDorJsonConnector.NotifyGetTeamAllResponseEvent notifyGetTeamAllResponseEvent2;
				do {
					notifyGetTeamAllResponseEvent2 = notifyGetTeamAllResponseEvent;
					// Takes the last matching occurrence: with yx at [A, B, A], removing A gives
					// [A, B].
					FenroDorJsonConnector.NotifyGetTeamAllResponseEvent value2 = (FenroDorJsonConnector.NotifyGetTeamAllResponseEvent)Delegate.Remove(notifyGetTeamAllResponseEvent2, value);
					notifyGetTeamAllResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetTeamAllResponseEvent>(ref this.yx, value2, notifyGetTeamAllResponseEvent2);
				}
				while (notifyGetTeamAllResponseEvent != notifyGetTeamAllResponseEvent2);
			}
		}
		/// <summary>
		/// Callers subscribe here for get-team-all replies; the private event above stores the
		/// handler in yx.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetTeamAllResponseEvent GetTeamAllResponseEvent{
			add {
				// Remove then add, so a handler subscribed twice here is still called once per
				// raise.
				this._GetTeamAllResponseEvent -= value;
				this._GetTeamAllResponseEvent += value;
			}
			remove {
				this._GetTeamAllResponseEvent -= value;
			}
		}
		/// <summary>
		/// Invokes the handlers in yx with sender, or returns at once when yx is null.
		/// </summary>
		public void RaiseGetTeamAllResponseEvent(object sender)
		{
			if (this.yx != null)
			{
				this.yx(sender);
			}
		}

		/// <summary>
		/// Lock-free add and remove over yy, built like the accessors above.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent _GetTeamGroupResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent notifyGetTeamGroupResponseEvent = this.yy;
				FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent notifyGetTeamGroupResponseEvent2;
				do {
					notifyGetTeamGroupResponseEvent2 = notifyGetTeamGroupResponseEvent;
					// If value is null, Combine returns the snapshot itself, so the exchange
					// stores the same list and the loop ends on its first pass.
					FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent value2 = (FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent)Delegate.Combine(notifyGetTeamGroupResponseEvent2, value);
					notifyGetTeamGroupResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent>(ref this.yy, value2, notifyGetTeamGroupResponseEvent2);
				}
				while (notifyGetTeamGroupResponseEvent != notifyGetTeamGroupResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent notifyGetTeamGroupResponseEvent = this.yy;
				FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent notifyGetTeamGroupResponseEvent2;
				do {
					notifyGetTeamGroupResponseEvent2 = notifyGetTeamGroupResponseEvent;
					// Removing the last handler makes Remove return null, putting yy back into the
					// no-subscriber state that RaiseGetTeamGroupResponseEvent checks.
					FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent value2 = (FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent)Delegate.Remove(notifyGetTeamGroupResponseEvent2, value);
					notifyGetTeamGroupResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent>(ref this.yy, value2, notifyGetTeamGroupResponseEvent2);
				}
				while (notifyGetTeamGroupResponseEvent != notifyGetTeamGroupResponseEvent2);
			}
		}
		/// <summary>
		/// Subscription point for team-group replies, with the same one-copy rule as the other
		/// public events here.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetTeamGroupResponseEvent GetTeamGroupResponseEvent{
			add {
				this._GetTeamGroupResponseEvent -= value;
				this._GetTeamGroupResponseEvent += value;
			}
			remove {
				this._GetTeamGroupResponseEvent -= value;
			}
		}
		/// <summary>
		/// Fires team-group handlers with sender; the null check skips the call when none are
		/// subscribed.
		/// </summary>
		public void RaiseGetTeamGroupResponseEvent(object sender)
		{
			if (this.yy != null)
			{
				this.yy(sender);
			}
		}

		/// <summary>
		/// Subscription over yz for user-info replies, using the compare-and-exchange loop.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetUserInfoResponseEvent _GetUserInfoResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetUserInfoResponseEvent notifyGetUserInfoResponseEvent = this.yz;
				FenroDorJsonConnector.NotifyGetUserInfoResponseEvent notifyGetUserInfoResponseEvent2;
				do {
					notifyGetUserInfoResponseEvent2 = notifyGetUserInfoResponseEvent;
					FenroDorJsonConnector.NotifyGetUserInfoResponseEvent value2 = (FenroDorJsonConnector.NotifyGetUserInfoResponseEvent)Delegate.Combine(notifyGetUserInfoResponseEvent2, value);
					// A failed exchange leaves yz untouched; it only tells this loop which list to
					// combine against next.
					notifyGetUserInfoResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetUserInfoResponseEvent>(ref this.yz, value2, notifyGetUserInfoResponseEvent2);
				}
				while (notifyGetUserInfoResponseEvent != notifyGetUserInfoResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetUserInfoResponseEvent notifyGetUserInfoResponseEvent = this.yz;
				FenroDorJsonConnector.NotifyGetUserInfoResponseEvent notifyGetUserInfoResponseEvent2;
				do {
					notifyGetUserInfoResponseEvent2 = notifyGetUserInfoResponseEvent;
					// Remove builds a new list instead of editing the old one, so a raise already
					// running with the old list still reaches the handler being removed.
					FenroDorJsonConnector.NotifyGetUserInfoResponseEvent value2 = (FenroDorJsonConnector.NotifyGetUserInfoResponseEvent)Delegate.Remove(notifyGetUserInfoResponseEvent2, value);
					notifyGetUserInfoResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetUserInfoResponseEvent>(ref this.yz, value2, notifyGetUserInfoResponseEvent2);
				}
				while (notifyGetUserInfoResponseEvent != notifyGetUserInfoResponseEvent2);
			}
		}
		/// <summary>
		/// Public user-info event; removing before adding keeps a repeated subscription from
		/// doubling the calls.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetUserInfoResponseEvent GetUserInfoResponseEvent{
			add {
				this._GetUserInfoResponseEvent -= value;
				this._GetUserInfoResponseEvent += value;
			}
			remove {
				this._GetUserInfoResponseEvent -= value;
			}
		}
		/// <summary>
		/// Invokes yz with sender when at least one handler is subscribed.
		/// </summary>
		public void RaiseGetUserInfoResponseEvent(object sender)
		{
			if (this.yz != null)
			{
				this.yz(sender);
			}
		}


		/// <summary>
		/// Same lock-free pattern over za, kept apart from the plain user-info list.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent _GetUserInfoCSResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent notifyGetUserInfoCSResponseEvent = this.za;
				FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent notifyGetUserInfoCSResponseEvent2;
				do {
					notifyGetUserInfoCSResponseEvent2 = notifyGetUserInfoCSResponseEvent;
					FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent value2 = (FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent)Delegate.Combine(notifyGetUserInfoCSResponseEvent2, value);
					// Retries until za is replaced starting from the exact snapshot this pass
					// combined, so a subscription made concurrently is not overwritten.
					notifyGetUserInfoCSResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent>(ref this.za, value2, notifyGetUserInfoCSResponseEvent2);
				}
				while (notifyGetUserInfoCSResponseEvent != notifyGetUserInfoCSResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent notifyGetUserInfoCSResponseEvent = this.za;
				FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent notifyGetUserInfoCSResponseEvent2;
				do {
					notifyGetUserInfoCSResponseEvent2 = notifyGetUserInfoCSResponseEvent;
					// Unsubscribing a handler that is not in za returns the snapshot itself, so
					// the exchange succeeds without changing anything.
					FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent value2 = (FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent)Delegate.Remove(notifyGetUserInfoCSResponseEvent2, value);
					notifyGetUserInfoCSResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent>(ref this.za, value2, notifyGetUserInfoCSResponseEvent2);
				}
				while (notifyGetUserInfoCSResponseEvent != notifyGetUserInfoCSResponseEvent2);
			}
		}
		/// <summary>
		/// Public subscription for the CS user-info reply, passing through the private event above.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetUserInfoCSResponseEvent GetUserInfoCSResponseEvent{
			add {
				this._GetUserInfoCSResponseEvent -= value;
				this._GetUserInfoCSResponseEvent += value;
			}
			remove {
				this._GetUserInfoCSResponseEvent -= value;
			}
		}
		/// <summary>
		/// Raises the CS user-info notification to each handler in za.
		/// </summary>
		public void RaiseGetUserInfoCSResponseEvent(object sender)
		{
			if (this.za != null)
			{
				this.za(sender);
			}
		}

		/// <summary>
		/// Compare-and-exchange accessors over zb for change-password replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifyChangePasswordResponseEvent _ChangePasswordResponseEvent{
			add {
				FenroDorJsonConnector.NotifyChangePasswordResponseEvent notifyChangePasswordResponseEvent = this.zb;
				FenroDorJsonConnector.NotifyChangePasswordResponseEvent notifyChangePasswordResponseEvent2;
				do {
					notifyChangePasswordResponseEvent2 = notifyChangePasswordResponseEvent;
					FenroDorJsonConnector.NotifyChangePasswordResponseEvent value2 = (FenroDorJsonConnector.NotifyChangePasswordResponseEvent)Delegate.Combine(notifyChangePasswordResponseEvent2, value);
					// When two threads add to an empty zb at once, one stores its handler alone;
					// the other gets that list back, retries and appends, leaving both.
					notifyChangePasswordResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyChangePasswordResponseEvent>(ref this.zb, value2, notifyChangePasswordResponseEvent2);
				}
				while (notifyChangePasswordResponseEvent != notifyChangePasswordResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyChangePasswordResponseEvent notifyChangePasswordResponseEvent = this.zb;
				FenroDorJsonConnector.NotifyChangePasswordResponseEvent notifyChangePasswordResponseEvent2;
				do {
					notifyChangePasswordResponseEvent2 = notifyChangePasswordResponseEvent;
					// Removal uses the same retry, so removals racing with adds on zb keep both
					// changes.
					FenroDorJsonConnector.NotifyChangePasswordResponseEvent value2 = (FenroDorJsonConnector.NotifyChangePasswordResponseEvent)Delegate.Remove(notifyChangePasswordResponseEvent2, value);
					notifyChangePasswordResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyChangePasswordResponseEvent>(ref this.zb, value2, notifyChangePasswordResponseEvent2);
				}
				while (notifyChangePasswordResponseEvent != notifyChangePasswordResponseEvent2);
			}
		}
		/// <summary>
		/// Public change-password event; each handler passes through the private event, so zb is
		/// updated by one exchange per change.
		/// </summary>
		public event FenroDorJsonConnector.NotifyChangePasswordResponseEvent ChangePasswordResponseEvent{
			add {
				this._ChangePasswordResponseEvent -= value;
				this._ChangePasswordResponseEvent += value;
			}
			remove {
				this._ChangePasswordResponseEvent -= value;
			}
		}
		/// <summary>
		/// Calls zb with sender, or does nothing when zb is null.
		/// </summary>
		public void RaiseChangePasswordResponseEvent(object sender)
		{
			if (this.zb != null)
			{
				this.zb(sender);
			}
		}

		/// <summary>
		/// Lock-free list management over zc for new-conversation replies.
		/// </summary>
		private  event FenroDorJsonConnector.NotifyStartNewConversationResponseEvent _StartNewConversationResponseEvent{
			add {
				FenroDorJsonConnector.NotifyStartNewConversationResponseEvent notifyStartNewConversationResponseEvent = this.zc;
				FenroDorJsonConnector.NotifyStartNewConversationResponseEvent notifyStartNewConversationResponseEvent2;
				do {
					notifyStartNewConversationResponseEvent2 = notifyStartNewConversationResponseEvent;
					FenroDorJsonConnector.NotifyStartNewConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyStartNewConversationResponseEvent)Delegate.Combine(notifyStartNewConversationResponseEvent2, value);
					// Keeps looping for as long as another thread changes zc between the read and
					// the exchange.
					notifyStartNewConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyStartNewConversationResponseEvent>(ref this.zc, value2, notifyStartNewConversationResponseEvent2);
				}
				while (notifyStartNewConversationResponseEvent != notifyStartNewConversationResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyStartNewConversationResponseEvent notifyStartNewConversationResponseEvent = this.zc;
				FenroDorJsonConnector.NotifyStartNewConversationResponseEvent notifyStartNewConversationResponseEvent2;
				do {
					notifyStartNewConversationResponseEvent2 = notifyStartNewConversationResponseEvent;
					// The remaining handlers keep their order: [A, B, C] minus B gives [A, C].
					FenroDorJsonConnector.NotifyStartNewConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyStartNewConversationResponseEvent)Delegate.Remove(notifyStartNewConversationResponseEvent2, value);
					notifyStartNewConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyStartNewConversationResponseEvent>(ref this.zc, value2, notifyStartNewConversationResponseEvent2);
				}
				while (notifyStartNewConversationResponseEvent != notifyStartNewConversationResponseEvent2);
			}
		}
		/// <summary>
		/// A handler added here replaces any earlier copy of itself and moves to the end of zc.
		/// </summary>
		public event FenroDorJsonConnector.NotifyStartNewConversationResponseEvent StartNewConversationResponseEvent{
			add {
				this._StartNewConversationResponseEvent -= value;
				this._StartNewConversationResponseEvent += value;
			}
			remove {
				this._StartNewConversationResponseEvent -= value;
			}
		}
		/// <summary>
		/// Delivers sender to each new-conversation handler in turn.
		/// </summary>
		public void RaiseStartNewConversationResponseEvent(object sender)
		{
			if (this.zc != null)
			{
				this.zc(sender);
			}
		}

		/// <summary>
		/// Same lock-free accessors, over zd for set-profile replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifySetProfileResponseEvent _SetProfileResponseEvent{
			add {
				FenroDorJsonConnector.NotifySetProfileResponseEvent notifySetProfileResponseEvent = this.zd;
				FenroDorJsonConnector.NotifySetProfileResponseEvent notifySetProfileResponseEvent2;
				do {
					notifySetProfileResponseEvent2 = notifySetProfileResponseEvent;
					FenroDorJsonConnector.NotifySetProfileResponseEvent value2 = (FenroDorJsonConnector.NotifySetProfileResponseEvent)Delegate.Combine(notifySetProfileResponseEvent2, value);
					// Only a successful exchange changes zd; each failed one is followed by
					// another Combine on the list it returned.
					notifySetProfileResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifySetProfileResponseEvent>(ref this.zd, value2, notifySetProfileResponseEvent2);
				}
				while (notifySetProfileResponseEvent != notifySetProfileResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifySetProfileResponseEvent notifySetProfileResponseEvent = this.zd;
				FenroDorJsonConnector.NotifySetProfileResponseEvent notifySetProfileResponseEvent2;
				do {
					notifySetProfileResponseEvent2 = notifySetProfileResponseEvent;
					// Removal through this loop can set zd to null, after which
					// RaiseSetProfileResponseEvent calls nothing.
					FenroDorJsonConnector.NotifySetProfileResponseEvent value2 = (FenroDorJsonConnector.NotifySetProfileResponseEvent)Delegate.Remove(notifySetProfileResponseEvent2, value);
					notifySetProfileResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifySetProfileResponseEvent>(ref this.zd, value2, notifySetProfileResponseEvent2);
				}
				while (notifySetProfileResponseEvent != notifySetProfileResponseEvent2);
			}
		}
		/// <summary>
		/// Public set-profile event using the remove-then-add subscription.
		/// </summary>
		public event FenroDorJsonConnector.NotifySetProfileResponseEvent SetProfileResponseEvent{
			add {
				this._SetProfileResponseEvent -= value;
				this._SetProfileResponseEvent += value;
			}
			remove {
				this._SetProfileResponseEvent -= value;
			}
		}
		/// <summary>
		/// Raises the set-profile notification synchronously with the given sender.
		/// </summary>
		public void RaiseSetProfileResponseEvent(object sender)
		{
			if (this.zd != null)
			{
				this.zd(sender);
			}
		}

		/// <summary>
		/// Compare-and-exchange accessors over ze for profile-date replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetProfileDateResponseEvent _GetProfileDateResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetProfileDateResponseEvent notifyGetProfileDateResponseEvent = this.ze;
				FenroDorJsonConnector.NotifyGetProfileDateResponseEvent notifyGetProfileDateResponseEvent2;
				do {
					notifyGetProfileDateResponseEvent2 = notifyGetProfileDateResponseEvent;
					FenroDorJsonConnector.NotifyGetProfileDateResponseEvent value2 = (FenroDorJsonConnector.NotifyGetProfileDateResponseEvent)Delegate.Combine(notifyGetProfileDateResponseEvent2, value);
					// When the exchange fails, the list it returns becomes the snapshot for the
					// next pass.
					notifyGetProfileDateResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetProfileDateResponseEvent>(ref this.ze, value2, notifyGetProfileDateResponseEvent2);
				}
				while (notifyGetProfileDateResponseEvent != notifyGetProfileDateResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetProfileDateResponseEvent notifyGetProfileDateResponseEvent = this.ze;
				FenroDorJsonConnector.NotifyGetProfileDateResponseEvent notifyGetProfileDateResponseEvent2;
				do {
					notifyGetProfileDateResponseEvent2 = notifyGetProfileDateResponseEvent;
					// Removal from ze mirrors the add loop, with Delegate.Remove in place of
					// Combine.
					FenroDorJsonConnector.NotifyGetProfileDateResponseEvent value2 = (FenroDorJsonConnector.NotifyGetProfileDateResponseEvent)Delegate.Remove(notifyGetProfileDateResponseEvent2, value);
					notifyGetProfileDateResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetProfileDateResponseEvent>(ref this.ze, value2, notifyGetProfileDateResponseEvent2);
				}
				while (notifyGetProfileDateResponseEvent != notifyGetProfileDateResponseEvent2);
			}
		}
		/// <summary>
		/// Public profile-date event; unsubscribing drops one copy through the private event.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetProfileDateResponseEvent GetProfileDateResponseEvent{
			add {
				this._GetProfileDateResponseEvent -= value;
				this._GetProfileDateResponseEvent += value;
			}
			remove {
				this._GetProfileDateResponseEvent -= value;
			}
		}
		/// <summary>
		/// Calls each handler in ze, skipping the call when ze is null.
		/// </summary>
		public void RaiseGetProfileDateResponseEvent(object sender)
		{
			if (this.ze != null)
			{
				this.ze(sender);
			}
		}

		/// <summary>
		/// Lock-free subscription over zf for the PS profile-date notification.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent _GetProfileDatePSResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent notifyGetProfileDatePSResponseEvent = this.zf;
				FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent notifyGetProfileDatePSResponseEvent2;
				do {
					notifyGetProfileDatePSResponseEvent2 = notifyGetProfileDatePSResponseEvent;
					FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent value2 = (FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent)Delegate.Combine(notifyGetProfileDatePSResponseEvent2, value);
					// A returned list equal to the snapshot means value2 was stored in zf and the
					// loop can stop.
					notifyGetProfileDatePSResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent>(ref this.zf, value2, notifyGetProfileDatePSResponseEvent2);
				}
				while (notifyGetProfileDatePSResponseEvent != notifyGetProfileDatePSResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent notifyGetProfileDatePSResponseEvent = this.zf;
				FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent notifyGetProfileDatePSResponseEvent2;
				do {
					notifyGetProfileDatePSResponseEvent2 = notifyGetProfileDatePSResponseEvent;
					FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent value2 = (FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent)Delegate.Remove(notifyGetProfileDatePSResponseEvent2, value);
					notifyGetProfileDatePSResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent>(ref this.zf, value2, notifyGetProfileDatePSResponseEvent2);
				}
				while (notifyGetProfileDatePSResponseEvent != notifyGetProfileDatePSResponseEvent2);
			}
		}
		/// <summary>
		/// Public PS profile-date event with the same one-copy subscription rule.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetProfileDatePSResponseEvent GetProfileDatePSResponseEvent{
			add {
				this._GetProfileDatePSResponseEvent -= value;
				this._GetProfileDatePSResponseEvent += value;
			}
			remove {
				this._GetProfileDatePSResponseEvent -= value;
			}
		}
		/// <summary>
		/// Fires the PS profile-date handlers with sender.
		/// </summary>
		public void RaiseGetProfileDatePSResponseEvent(object sender)
		{
			if (this.zf != null)
			{
				this.zf(sender);
			}
		}

		/// <summary>
		/// Add and remove over zg for rename replies, each retried until its exchange succeeds.
		/// </summary>
		private event FenroDorJsonConnector.NotifyRenameConversationResponseEvent _RenameConversationResponseEvent{
			add {
				FenroDorJsonConnector.NotifyRenameConversationResponseEvent notifyRenameConversationResponseEvent = this.zg;
				FenroDorJsonConnector.NotifyRenameConversationResponseEvent notifyRenameConversationResponseEvent2;
				do {
					notifyRenameConversationResponseEvent2 = notifyRenameConversationResponseEvent;
					FenroDorJsonConnector.NotifyRenameConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyRenameConversationResponseEvent)Delegate.Combine(notifyRenameConversationResponseEvent2, value);
					notifyRenameConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyRenameConversationResponseEvent>(ref this.zg, value2, notifyRenameConversationResponseEvent2);
				}
				while (notifyRenameConversationResponseEvent != notifyRenameConversationResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyRenameConversationResponseEvent notifyRenameConversationResponseEvent = this.zg;
				FenroDorJsonConnector.NotifyRenameConversationResponseEvent notifyRenameConversationResponseEvent2;
				do {
					notifyRenameConversationResponseEvent2 = notifyRenameConversationResponseEvent;
					FenroDorJsonConnector.NotifyRenameConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyRenameConversationResponseEvent)Delegate.Remove(notifyRenameConversationResponseEvent2, value);
					notifyRenameConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyRenameConversationResponseEvent>(ref this.zg, value2, notifyRenameConversationResponseEvent2);
				}
				while (notifyRenameConversationResponseEvent != notifyRenameConversationResponseEvent2);
			}
		}
		/// <summary>
		/// Adding a handler that is already in zg leaves exactly one copy of it, at the end.
		/// </summary>
		public event FenroDorJsonConnector.NotifyRenameConversationResponseEvent RenameConversationResponseEvent{
			add {
				this._RenameConversationResponseEvent -= value;
				this._RenameConversationResponseEvent += value;
			}
			remove {
				this._RenameConversationResponseEvent -= value;
			}
		}
		/// <summary>
		/// Raises the rename handlers; an exception in one stops the ones after it.
		/// </summary>
		public void RaiseRenameConversationResponseEvent(object sender)
		{
			if (this.zg != null)
			{
				this.zg(sender);
			}
		}

		/// <summary>
		/// Lock-free accessors over zh for remove-members replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifyRemoveMembersResponseEvent _RemoveMembersResponseEvent{
			add {
				FenroDorJsonConnector.NotifyRemoveMembersResponseEvent notifyRemoveMembersResponseEvent = this.zh;
				FenroDorJsonConnector.NotifyRemoveMembersResponseEvent notifyRemoveMembersResponseEvent2;
				do {
					notifyRemoveMembersResponseEvent2 = notifyRemoveMembersResponseEvent;
					FenroDorJsonConnector.NotifyRemoveMembersResponseEvent value2 = (FenroDorJsonConnector.NotifyRemoveMembersResponseEvent)Delegate.Combine(notifyRemoveMembersResponseEvent2, value);
					notifyRemoveMembersResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyRemoveMembersResponseEvent>(ref this.zh, value2, notifyRemoveMembersResponseEvent2);
				}
				while (notifyRemoveMembersResponseEvent != notifyRemoveMembersResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyRemoveMembersResponseEvent notifyRemoveMembersResponseEvent = this.zh;
				FenroDorJsonConnector.NotifyRemoveMembersResponseEvent notifyRemoveMembersResponseEvent2;
				do {
					notifyRemoveMembersResponseEvent2 = notifyRemoveMembersResponseEvent;
					// Removing a handler from zh that another thread has just removed returns the
					// snapshot unchanged, so the loop ends without error.
					FenroDorJsonConnector.NotifyRemoveMembersResponseEvent value2 = (FenroDorJsonConnector.NotifyRemoveMembersResponseEvent)Delegate.Remove(notifyRemoveMembersResponseEvent2, value);
					notifyRemoveMembersResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyRemoveMembersResponseEvent>(ref this.zh, value2, notifyRemoveMembersResponseEvent2);
				}
				while (notifyRemoveMembersResponseEvent != notifyRemoveMembersResponseEvent2);
			}
		}
		/// <summary>
		/// Public remove-members event; remove then add keeps one copy per handler.
		/// </summary>
		public event FenroDorJsonConnector.NotifyRemoveMembersResponseEvent RemoveMembersResponseEvent{
			add {
				this._RemoveMembersResponseEvent -= value;
				this._RemoveMembersResponseEvent += value;
			}
			remove {
				this._RemoveMembersResponseEvent -= value;
			}
		}
		/// <summary>
		/// Passes sender to each remove-members handler when zh is not null.
		/// </summary>
		public void RaiseRemoveMembersResponseEvent(object sender)
		{
			if (this.zh != null)
			{
				this.zh(sender);
			}
		}

		/// <summary>
		/// Same snapshot, build and exchange steps, over zi for add-members replies.
		/// </summary>
		private  event FenroDorJsonConnector.NotifyAddMembersResponseEvent _AddMembersResponseEvent{
			add {
				FenroDorJsonConnector.NotifyAddMembersResponseEvent notifyAddMembersResponseEvent = this.zi;
				FenroDorJsonConnector.NotifyAddMembersResponseEvent notifyAddMembersResponseEvent2;
				do {
					notifyAddMembersResponseEvent2 = notifyAddMembersResponseEvent;
					FenroDorJsonConnector.NotifyAddMembersResponseEvent value2 = (FenroDorJsonConnector.NotifyAddMembersResponseEvent)Delegate.Combine(notifyAddMembersResponseEvent2, value);
					// Stores the appended list only if zi has not changed since it was read;
					// otherwise the loop retries with the list returned.
					notifyAddMembersResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyAddMembersResponseEvent>(ref this.zi, value2, notifyAddMembersResponseEvent2);
				}
				while (notifyAddMembersResponseEvent != notifyAddMembersResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyAddMembersResponseEvent notifyAddMembersResponseEvent = this.zi;
				FenroDorJsonConnector.NotifyAddMembersResponseEvent notifyAddMembersResponseEvent2;
				do {
					notifyAddMembersResponseEvent2 = notifyAddMembersResponseEvent;
					FenroDorJsonConnector.NotifyAddMembersResponseEvent value2 = (FenroDorJsonConnector.NotifyAddMembersResponseEvent)Delegate.Remove(notifyAddMembersResponseEvent2, value);
					notifyAddMembersResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyAddMembersResponseEvent>(ref this.zi, value2, notifyAddMembersResponseEvent2);
				}
				while (notifyAddMembersResponseEvent != notifyAddMembersResponseEvent2);
			}
		}
		/// <summary>
		/// Public add-members event routed through the private accessors.
		/// </summary>
		public event FenroDorJsonConnector.NotifyAddMembersResponseEvent AddMembersResponseEvent{
			add {
				this._AddMembersResponseEvent -= value;
				this._AddMembersResponseEvent += value;
			}
			remove {
				this._AddMembersResponseEvent -= value;
			}
		}
		/// <summary>
		/// Fires the add-members notification on the calling thread.
		/// </summary>
		public void RaiseAddMembersResponseEvent(object sender)
		{
			if (this.zi != null)
			{
				this.zi(sender);
			}
		}

		/// <summary>
		/// Lock-free accessors over zj for member-invite-setting replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent _GetMemberInviteSettingResponseEvent{
			add {
				FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent notifyGetMemberInviteSettingResponseEvent = this.zj;
				FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent notifyGetMemberInviteSettingResponseEvent2;
				do {
					notifyGetMemberInviteSettingResponseEvent2 = notifyGetMemberInviteSettingResponseEvent;
					FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent value2 = (FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent)Delegate.Combine(notifyGetMemberInviteSettingResponseEvent2, value);
					notifyGetMemberInviteSettingResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent>(ref this.zj, value2, notifyGetMemberInviteSettingResponseEvent2);
				}
				while (notifyGetMemberInviteSettingResponseEvent != notifyGetMemberInviteSettingResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent notifyGetMemberInviteSettingResponseEvent = this.zj;
				FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent notifyGetMemberInviteSettingResponseEvent2;
				do {
					notifyGetMemberInviteSettingResponseEvent2 = notifyGetMemberInviteSettingResponseEvent;
					// Delegate.Remove here returns null when the last invite-setting handler goes,
					// resetting zj.
					FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent value2 = (FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent)Delegate.Remove(notifyGetMemberInviteSettingResponseEvent2, value);
					notifyGetMemberInviteSettingResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent>(ref this.zj, value2, notifyGetMemberInviteSettingResponseEvent2);
				}
				while (notifyGetMemberInviteSettingResponseEvent != notifyGetMemberInviteSettingResponseEvent2);
			}
		}
		/// <summary>
		/// Public invite-setting event; subscribing again moves the handler to the end rather than
		/// duplicating it.
		/// </summary>
		public event FenroDorJsonConnector.NotifyGetMemberInviteSettingResponseEvent GetMemberInviteSettingResponseEvent{
			add {
				this._GetMemberInviteSettingResponseEvent -= value;
				this._GetMemberInviteSettingResponseEvent += value;
			}
			remove {
				this._GetMemberInviteSettingResponseEvent -= value;
			}
		}
		/// <summary>
		/// Calls the invite-setting handlers with sender, or nothing when zj is null.
		/// </summary>
		public void RaiseGetMemberInviteSettingResponseEvent(object sender)
		{
			if (this.zj != null)
			{
				this.zj(sender);
			}
		}

		/// <summary>
		/// Compare-and-exchange accessors over zk for the member-setting notification.
		/// </summary>
		private  event FenroDorJsonConnector.NotifySetMemberSettingEvent _SetMemberSettingEvent{
			add {
				FenroDorJsonConnector.NotifySetMemberSettingEvent notifySetMemberSettingEvent = this.zk;
				FenroDorJsonConnector.NotifySetMemberSettingEvent notifySetMemberSettingEvent2;
				do {
					notifySetMemberSettingEvent2 = notifySetMemberSettingEvent;
					FenroDorJsonConnector.NotifySetMemberSettingEvent value2 = (FenroDorJsonConnector.NotifySetMemberSettingEvent)Delegate.Combine(notifySetMemberSettingEvent2, value);
					// Exchange against zk; a concurrent change makes this pass start over from the
					// returned list.
					notifySetMemberSettingEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifySetMemberSettingEvent>(ref this.zk, value2, notifySetMemberSettingEvent2);
				}
				while (notifySetMemberSettingEvent != notifySetMemberSettingEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifySetMemberSettingEvent notifySetMemberSettingEvent = this.zk;
				FenroDorJsonConnector.NotifySetMemberSettingEvent notifySetMemberSettingEvent2;
				do {
					notifySetMemberSettingEvent2 = notifySetMemberSettingEvent;
					FenroDorJsonConnector.NotifySetMemberSettingEvent value2 = (FenroDorJsonConnector.NotifySetMemberSettingEvent)Delegate.Remove(notifySetMemberSettingEvent2, value);
					notifySetMemberSettingEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifySetMemberSettingEvent>(ref this.zk, value2, notifySetMemberSettingEvent2);
				}
				while (notifySetMemberSettingEvent != notifySetMemberSettingEvent2);
			}
		}
		/// <summary>
		/// Public member-setting event, with the same one-copy rule as the response events.
		/// </summary>
		public event FenroDorJsonConnector.NotifySetMemberSettingEvent SetMemberSettingEvent{
			add {
				this._SetMemberSettingEvent -= value;
				this._SetMemberSettingEvent += value;
			}
			remove {
				this._SetMemberSettingEvent -= value;
			}
		}
		/// <summary>
		/// Raises the member-setting notification to each handler in zk.
		/// </summary>
		public void RaiseSetMemberSettingEvent(object sender)
		{
			if (this.zk != null)
			{
				this.zk(sender);
			}
		}

		/// <summary>
		/// Lock-free add and remove over zl for leave-conversation replies.
		/// </summary>
		private event FenroDorJsonConnector.NotifyLeaveConversationResponseEvent _LeaveConversationResponseEvent{
			add {
				FenroDorJsonConnector.NotifyLeaveConversationResponseEvent notifyLeaveConversationResponseEvent = this.zl;
				FenroDorJsonConnector.NotifyLeaveConversationResponseEvent notifyLeaveConversationResponseEvent2;
				do {
					notifyLeaveConversationResponseEvent2 = notifyLeaveConversationResponseEvent;
					FenroDorJsonConnector.NotifyLeaveConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyLeaveConversationResponseEvent)Delegate.Combine(notifyLeaveConversationResponseEvent2, value);
					notifyLeaveConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyLeaveConversationResponseEvent>(ref this.zl, value2, notifyLeaveConversationResponseEvent2);
				}
				while (notifyLeaveConversationResponseEvent != notifyLeaveConversationResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyLeaveConversationResponseEvent notifyLeaveConversationResponseEvent = this.zl;
				FenroDorJsonConnector.NotifyLeaveConversationResponseEvent notifyLeaveConversationResponseEvent2;
				do {
					notifyLeaveConversationResponseEvent2 = notifyLeaveConversationResponseEvent;
					FenroDorJsonConnector.NotifyLeaveConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyLeaveConversationResponseEvent)Delegate.Remove(notifyLeaveConversationResponseEvent2, value);
					// Same retry as the add path, so removals and adds on zl do not overwrite each
					// other.
					notifyLeaveConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyLeaveConversationResponseEvent>(ref this.zl, value2, notifyLeaveConversationResponseEvent2);
				}
				while (notifyLeaveConversationResponseEvent != notifyLeaveConversationResponseEvent2);
			}
		}
		/// <summary>
		/// Public leave-conversation event, storing handlers through the private event.
		/// </summary>
		public event FenroDorJsonConnector.NotifyLeaveConversationResponseEvent LeaveConversationResponseEvent{
			add {
				this._LeaveConversationResponseEvent -= value;
				this._LeaveConversationResponseEvent += value;
			}
			remove {
				this._LeaveConversationResponseEvent -= value;
			}
		}
		/// <summary>
		/// Invokes the leave-conversation handlers in subscription order with sender.
		/// </summary>
		public void RaiseLeaveConversationResponseEvent(object sender)
		{
			if (this.zl != null)
			{
				this.zl(sender);
			}
		}

		/// <summary>
		/// Lock-free add and remove over zm for adhoc-conversation replies, using the same
		/// snapshot, build and exchange steps as the events above.
		/// </summary>
		private  event FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent _StartNewAdhocConversationResponseEvent{
			add {
				FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent notifyStartNewAdhocConversationResponseEvent = this.zm;
				FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent notifyStartNewAdhocConversationResponseEvent2;
				do {
					notifyStartNewAdhocConversationResponseEvent2 = notifyStartNewAdhocConversationResponseEvent;
					FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent)Delegate.Combine(notifyStartNewAdhocConversationResponseEvent2, value);
					// Stores the list with value appended only while zm still holds the snapshot
					// taken for this pass.
					notifyStartNewAdhocConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent>(ref this.zm, value2, notifyStartNewAdhocConversationResponseEvent2);
				}
				while (notifyStartNewAdhocConversationResponseEvent != notifyStartNewAdhocConversationResponseEvent2);
			}
			remove {
				FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent notifyStartNewAdhocConversationResponseEvent = this.zm;
				FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent notifyStartNewAdhocConversationResponseEvent2;
				do {
					notifyStartNewAdhocConversationResponseEvent2 = notifyStartNewAdhocConversationResponseEvent;
					// Delegate.Remove returns null when the last adhoc handler goes, leaving zm
					// empty again.
					FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent value2 = (FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent)Delegate.Remove(notifyStartNewAdhocConversationResponseEvent2, value);
					notifyStartNewAdhocConversationResponseEvent = Interlocked.CompareExchange<FenroDorJsonConnector.NotifyStartNewAdhocConversationResponseEvent>(ref this.zm, value2, notifyStartNewAdhocConversationResponseEvent2);
				}
				while (notifyStartNewAdhocConversationResponseEvent != notifyStartNewAdhocConversationResponseEvent2);
			}
		}
	}
}
