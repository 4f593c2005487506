/*
 * Contract with paired Allocate and Deallocate hooks for objects kept in a pool.
 */
namespace MiteRa.CommonTools.Pools
{
	public interface IObjectPoolable
	{
		void Allocate();
		void Deallocate();
	}
}
