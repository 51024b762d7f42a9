/*
 * Declares generic delegate shapes: VoidDelegate takes zero to three arguments and returns
 * nothing, while Delegate returns its first type parameter BACK.
 */
using System;

namespace EvtaRen { 
	#region 无返回值委托
	public delegate void VoidDelegate<T0, T1, T2>(T0 val0, T1 val1, T2 val2);
	public delegate void VoidDelegate<T0, T1>(T0 val0, T1 val1);
	public delegate void VoidDelegate<T0>(T0 val0);
	public delegate void VoidDelegate();
	#endregion

	#region 带返回值委托
	/// <summary>
	/// Return-valued forms take zero to three or five arguments, with BACK first.
	/// </summary>
	public delegate BACK Delegate<BACK, T0, T1, T2, T3, T4>(T0 val0, T1 val1, T2 val2, T3 val3, T4 val4);
	public delegate BACK Delegate<BACK, T0, T1, T2>(T0 val0, T1 val1, T2 val2);
	public delegate BACK Delegate<BACK, T0, T1>(T0 val0, T1 val1);
	public delegate BACK Delegate<BACK, T0>(T0 val0);
	public delegate BACK Delegate<BACK>();
	#endregion

}
