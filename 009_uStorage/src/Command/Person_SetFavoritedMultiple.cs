using System.Collections.Generic;
using uStorage.Data;
namespace uStorage.Command
{
	
	public class Person_SetFavoritedMultiple: BaseCommand
	{
		public Person_SetFavoritedMultiple(List<Person> files, bool tagged):base(null)
		{
			// Keeps the list and flag as given, not as object IDs, and sets Favorite directly on
			// each Person.
			p=new List<object>{files, tagged};
		}
		
		/// <summary>
		/// Passes the parent ID first and the file ID second; the storage call takes them the other
		/// way round.
		/// </summary>
		internal override void __proc()
		{
			foreach(var file in p[0] as List<Person>)
			{
				file.Favorite=(bool)p[1];
			}
		}
	}
}
