// Stand-in for Prime31's StateKit (not the real library): a state machine over one context object.
using System;
using System.Collections.Generic;

namespace Prime31.StateKit
{
	public abstract class SKState<T>
	{
		protected SKStateMachine<T> _machine;
		protected T _context;

		internal void setMachineAndContext(SKStateMachine<T> machine, T context)
		{
			_machine = machine;
			_context = context;
		}

		public virtual void begin() {}
		public virtual void update(float deltaTime) {}
		public virtual void end() {}
	}

	public class SKStateMachine<T>
	{
		public event Action onStateChanged;

		protected T _context;
		SKState<T> mCurrentState;
		Dictionary<Type, SKState<T>> mStates = new Dictionary<Type, SKState<T>>();

		public SKState<T> currentState { get { return mCurrentState; } }

		public SKStateMachine(T context, SKState<T> initialState)
		{
			_context = context;
			addState(initialState);
			mCurrentState = initialState;
			mCurrentState.begin();
		}

		public void addState(SKState<T> state)
		{
			state.setMachineAndContext(this, _context);
			mStates[state.GetType()] = state;
		}

		public void update(float deltaTime)
		{
			mCurrentState.update(deltaTime);
		}

		public R changeState<R>() where R : SKState<T>
		{
			if (mCurrentState.GetType() == typeof(R))
				return (R)mCurrentState;
			SKState<T> next;
			if (!mStates.TryGetValue(typeof(R), out next))
				throw new InvalidOperationException(GetType() + ": state " + typeof(R) + " was not added");
			mCurrentState.end();
			mCurrentState = next;
			mCurrentState.begin();
			if (onStateChanged != null)
				onStateChanged();
			return (R)mCurrentState;
		}
	}
}
