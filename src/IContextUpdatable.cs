/*
 * Contract for objects that report being enabled and update through an UpdateContext.
 */
namespace Ralvero.Common
{
	public interface IContextUpdatable
	{
		bool Enabled { get; }
		void Update(UpdateContext context);
	}
}
