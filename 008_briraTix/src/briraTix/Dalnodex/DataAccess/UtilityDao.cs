/*
 * Reports the schema version stored in a DBVersion table, checking sqlite_master first so the
 * version query runs only when that table exists; otherwise, or when it holds no non-null value,
 * "0.0" is returned.
 */
using System;
using System.Data;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
	public class UtilityDao : BaseDAO
	{

		public UtilityDao():base()
		{
		}
		 

	 public String getDBVersion()
	 {
		 String version = "0.0";
		 int count = 0;
		 string sqlQuery = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='DBVersion';";
		 ReadData( sqlQuery, 
			 		  () => 
			 		  {
		while (dbReader.Read())
		{
			if(!dbReader.IsDBNull(0))
			{
				count = dbReader.GetInt32(0);
			}
		}
	}, null);
		 if(count > 0)
		 {
			 
			 // If several rows exist, the last one read is returned.
			 sqlQuery = "select version from DBVersion ";
			 ReadData( sqlQuery, 
				 		  () => 
				 		  {
							while (dbReader.Read())
							{
								if(!dbReader.IsDBNull(0))
								{
									version = dbReader.GetString(0);
								}
							}
	}, null);

		 }
		 return version;
	 }
	}
}
