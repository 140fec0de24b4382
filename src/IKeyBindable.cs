/*
 * Contract for objects exposing a replaceable list of key bindings.
 */
using System.Collections.Generic;

namespace Ralvero.Common
{
	public interface IKeyBindable
	{
		List<KeyBinding> KeyBindings { get; set; }
	}
}
