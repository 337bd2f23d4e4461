// Stand-in for the Steamworks.NET library and the Steam client behind it: the store's launch
// check, start-up, and callbacks, which are delivered only from RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		static bool launchedThroughStore;
		static bool initialized;
		static Queue<Action> pending = new Queue<Action>();

		/// <summary>
		/// The store's launch check: true means the game was not launched through the store (no
		/// purchase here), so it must restart through it and this process ends.
		/// </summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return !launchedThroughStore;
		}

		/// <summary>
		/// Only a test's own call sets this, for a test that stands for a game the store
		/// launched. Nothing else does, so a plain start is refused.
		/// </summary>
		public static void SetLaunchedThroughStoreForTests(bool launched)
		{
			launchedThroughStore = launched;
		}

		/// <summary>
		/// Signs in the local account: the one of the user running the game on this machine.
		/// </summary>
		public static bool Init()
		{
			SteamUser.SignIn();
			SteamMatchmaking.Open();
			initialized = true;
			return true;
		}

		/// <summary>
		/// Delivers the callbacks queued before this call, in order, and the lobby invites other
		/// game processes on this machine sent. Callbacks queued by the handlers wait for the
		/// next call.
		/// </summary>
		public static void RunCallbacks()
		{
			if (initialized)
			{
				SteamMatchmaking.ReceiveInvites();
			}
			int count = pending.Count;
			for (int a = 0; a < count; a++)
			{
				pending.Dequeue()();
			}
		}

		internal static void Post<T>(T data)
		{
			pending.Enqueue(() => Callback<T>.Dispatch(data));
		}
	}

	/// <summary>
	/// A handler for one callback struct. Only weakly held: a Callback object that gets
	/// garbage-collected stops receiving events.
	/// </summary>
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static List<WeakReference<Callback<T>>> registered = new List<WeakReference<Callback<T>>>();
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>();
			callback.func = func;
			registered.Add(new WeakReference<Callback<T>>(callback));
			return callback;
		}

		internal static void Dispatch(T data)
		{
			registered.RemoveAll(w => !w.TryGetTarget(out _));
			foreach (WeakReference<Callback<T>> w in registered.ToArray())
			{
				Callback<T> callback;
				if (w.TryGetTarget(out callback))
				{
					callback.func(data);
				}
			}
		}
	}
}
