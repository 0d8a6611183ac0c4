// Stand-in for the Foundation library's state machine: StateBehaviour (a MonoBehaviour whose state is an
// enum; changing state calls the private <Old>_Exit and <New>_Enter methods found by name) and StateTransition.
using System;
using UnityEngine;

namespace Foundation
{
	// Safe: a change to the current state does nothing. Overwrite: the state is left and entered again even when it is the same.
	public enum StateTransition { Safe, Overwrite }

	public class StateBehaviour : MonoBehaviour
	{
		[NonSerialized] Enum current;

		protected void Initialize<TEnum>() where TEnum : struct, Enum { }

		public Enum GetState() { return current; }

		public void ChangeState(Enum state) { ChangeState(state, StateTransition.Safe); }

		// At once; the new state is current before its Enter runs, so a Safe change to it from Enter does nothing.
		public void ChangeState(Enum state, StateTransition transition)
		{
			if (transition == StateTransition.Safe && Equals(state, current)) return;
			if (current != null) CallMessage(current + "_Exit");
			current = state;
			CallMessage(state + "_Enter");
		}
	}
}
