/*
 * Screen lifecycle states: transitioning on, active, transitioning off and hidden.
 */
namespace Ralvero.Common.Screen
{
	public enum ScreenState
	{
		TransitionOn,
		Active,
		TransitionOff,
		Hidden,
	}
}
