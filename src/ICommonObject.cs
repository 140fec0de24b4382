/*
 * Contract for objects identified by both a name and a Guid.
 */
using System;

namespace Ralvero.Common
{
	public interface ICommonObject
	{
		public string Name { get; set; }
		public Guid Guid { get; set; }
	}
}
