/*
 * A MonoSingleton component with no members of its own; callers reach it through
 * CoroutineProcessor.Instance.
 */
using UnityEngine;

namespace EvtaRen
{
	public class CoroutineProcessor:MonoSingleton<CoroutineProcessor>
	{
	}
}
