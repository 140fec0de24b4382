/*
 * Player contract holding a name and score, with a Save operation.
 */
namespace Ralvero.Common
{
	public interface IPlayer
	{
		string Name { get; set; }
		int Score { get; set; }
		void Save();
	}
}
