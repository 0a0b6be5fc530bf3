/*
 * Passes actions to PlayerLoop.Post, and runs work on the thread pool before posting its
 * completion the same way.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public static class Dispatcher
	{
		public static void Create()
		{
		}

		public static void Run(Action action)
		{
			PlayerLoop.Post(action);
		}

		public static void Run(Action work, Action done)
		{
			// ContinueWith fires however the work ends, so done is posted even if work throws.
			Task.Run(work).ContinueWith(task => Run(done));
		}
	}
}
