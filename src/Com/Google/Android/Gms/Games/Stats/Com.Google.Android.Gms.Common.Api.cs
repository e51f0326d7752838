/*
 * Result exposes a Status, and ResultCallback<R> receives through onResult an R that must
 * implement Result.
 */
using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
}
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
	public interface ResultCallback<R> where R : Result
	{
		void onResult(R arg_Result_1);
	}
}
