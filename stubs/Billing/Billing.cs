// Stand-in for the store's billing service (the platform's in-app purchase), which the Unity side
// asks when the game leaves a request in kakin_req_flg (goKakinPointThread, gameSystem_menu_sys_kakin_shop.cs):
// buy gems, or restore purchases not yet reflected in the game. No store can be reached here, so
// every request is answered unpaid: no gems.
// Each request is kept in Requests, so that a host or a test can see it.
using System.Collections.Generic;

namespace Billing
{
	public enum Request
	{
		/// <summary>Buy gems (the gem purchase page).</summary>
		Buy,
		/// <summary>Restore purchases that were paid but not yet reflected in the game.</summary>
		Restore,
	}

	public static class Store
	{
		/// <summary>Every request asked so far, in order.</summary>
		public static readonly List<Request> Requests = new List<Request>();

		/// <summary>Asks the store; returns the gems paid for: 0, unpaid.</summary>
		public static int Ask(Request req)
		{
			Requests.Add(req);
			return 0;
		}
	}
}
