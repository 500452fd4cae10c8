/*
 * DBQuery.Save reads this flag by reflection: false inserts, true updates. Single-entity loads set
 * it.
 */
namespace NSun
{
	public abstract class EntityAbstract
	{
		private bool isPersistence;
		public bool GetisPersistence()
		{
			return isPersistence;
		}
		public void Persistence()
		{
			isPersistence = true;
		}
		public void noPersistence()
		{
			isPersistence = false;
		}
	}
}
