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
			args=new List<object>{files, tagged};
		}
		
		/// <summary>
		/// Sets the favourite mark of each person to the given value.
		/// </summary>
		internal override void ExecuteCore()
		{
			foreach(var file in args[0] as List<Person>)
			{
				file.Favorite=(bool)args[1];
			}
		}
	}
}
