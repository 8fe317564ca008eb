using System;
using System.Collections;

namespace Evberen.XO.Utility.Files.Ini
{
	public class OvIni : Evberen.XO.Utility.Files.Ini.IniHash
	{		
		/// <summary>
		/// Suffix for localized keys, used by GetText and GetGroupText, for example "Text.English".
		/// </summary>
		protected string language="English";
		/// <summary>
		/// Maps each upper-cased TypeCode value to its object id and is filled only by Init.
		/// </summary>
		protected Hashtable typeCodes=new Hashtable(100);

		public OvIni(string filename)				: base(filename)
		{	
			language="English";
			Init();
		}
		public OvIni(System.IO.Stream stream)				: base(stream)
		{			
			language="English";
			Init();
		}
		public OvIni(string filename,string language)		: base(filename)
		{
			this.language=language;
			Init();
		}
		public OvIni(System.IO.Stream stream,string language)			: base(stream)
		{			
			this.language=language;
			Init();
		}
		/// <summary>
		/// Rebuilds the TypeCode lookup from the "Objects" list. Two objects with the same TypeCode
		/// make Hashtable.Add throw. If Count is 0 or less, GetObjectIds returns null and the
		/// lookup stays empty.
		/// </summary>
		public void Init()
		{
			typeCodes.Clear();
			string[] ids=GetObjectIds();
			if(ids==null) return;
			for(int i=0;i<ids.Length;i++)
			{
				string typeCode=ReadValue(GetFormatedSelectionObject(ids[i]),"TypeCode");
				if(typeCode!=null)
				{
					typeCodes.Add(typeCode.ToUpper(),ids[i]);
				}
			}
		}
		public string GetObjectId(string typeCode)
		{
			// The key wraps the argument as "16#<code>000000", so only TypeCode entries stored in
			// that exact form match. For example, "1a" looks up "16#1A000000". An unknown code
			// gives null from the Hashtable indexer.
			return (string)typeCodes["16#"+typeCode.ToUpper()+"000000"];
		}
		public bool IsCreatable(string objectId)
		{
			if(!this.SectionExists(GetFormatedSelectionObject(objectId) )) return false;
			return (this.GetEnable(objectId));
		}
		public int GetAutoCreateCount(string objectId)
		{
			// Integer getters pass -1 to ReadValue2Int as the fallback, and bool getters pass
			// false.
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"Config.AutoCreateCount",-1);
		}
		public bool GetAutoCreate(string objectId)
		{
			return ReadValue2Bool(GetFormatedSelectionObject(objectId),"Config.AutoCreate",false);
		}
		public bool GetEnable(string objectId)
		{	
			return ReadValue2Bool(GetFormatedSelectionObject(objectId),"Config.Enable",false);
		}
		public int GetMin(string objectId)
		{
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"Min",-1);
		}
		public int GetCountParameters(string objectId)
		{	
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"Parameters",-1);
		}
		public int GetCountGroups(string objectId)
		{
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"Groups",-1);
		}
		public string GetGroupText(string objectId,int index)
		{
			// The index is zero-based while the keys are one-based, so index 0 reads
			// "Group1.Text.<language>".
			return ReadValue(GetFormatedSelectionObject(objectId),"Group"+(index+1)+".Text."+language);
		}
		public string GetIcon(string objectId)
		{
			return ReadValue(GetFormatedSelectionObject(objectId),"Config.Icon1");
		}
		public string GetParameterName(string objectId,int index)
		{
			return ReadValue(GetFormatedSelectionObject(objectId),"Par"+(index+1)+".Name");
		}
		public int GetParameterMin(string objectId,string parameter)
		{
			return ReadValue2Int(GetFormatedSelectionObjectPar(objectId,parameter),"Min",-1);
		}
		public int GetParameterId(string objectId,string parameter)
		{
			return ReadValue2Int(GetFormatedSelectionObjectPar(objectId,parameter),"Id",-1);
		}
		public int GetGroup(string objectId,string parameter)
		{
			return ReadValue2Int(GetFormatedSelectionObjectPar(objectId,parameter),"Group",-1);
		}
		public int GetParameterMax(string objectId,string parameter)
		{
			return ReadValue2Int(GetFormatedSelectionObjectPar(objectId,parameter),"Max",-1);
		}
		public int GetMax(string objectId)
		{
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"Max",-1);
		}
		public string GetDefaultObjectName(string objectId)
		{
			return ReadValue(GetFormatedSelectionObject(objectId),"DefaultObjectName");
		}
		public string GetDefaultParameter(string objectId,string parameter)
		{
			return ReadValue(GetFormatedSelectionObjectPar(objectId,parameter),"Default");
		}
		public string GetTypeCode(string objectId)
		{
			return ReadValue(GetFormatedSelectionObject(objectId),"TypeCode");
		}
		public string GetDataType(string objectId,string parameter)
		{
			return ReadValue(GetFormatedSelectionObjectPar(objectId,parameter),"DataType");	
		}
		public string GetFieldType(string objectId,string parameter)
		{
			return ReadValue(GetFormatedSelectionObjectPar(objectId,parameter),"Field.Type");
		}
		
		/// <summary>
		/// Byte length of a STRING parameter, read from its Size key and used by GetDataTypeSize.
		/// </summary>
		public int StringSize(string objectId,string parameter)
		{
			return ReadValue2Int(GetFormatedSelectionObjectPar(objectId,parameter),"Size",-1);
		}
		

		public string GetText(string objectId)
		{
			return ReadValue(GetFormatedSelectionObject(objectId),"Text."+language);
		}
		public int GetMaxMax(string objectId)
		{
			return ReadValue2Int(GetFormatedSelectionObject(objectId),"MaxMax",-1);
		}
		public static string GetFormatedSelectionObject(string objectId)
		{
			return "Object "+objectId;
		}
		public static string GetFormatedSelectionObjectPar(string objectId,string parameter)
		{
			// For objectId "Axis" and parameter "Speed" this gives the section "ObjectPar
			// Axis.Speed".
			return "ObjectPar "+objectId+"."+parameter;
		}
		
		public string [] GetObjectIds()
		{
			// int.Parse throws when Count is not a number, and the exception reaches the caller,
			// including Init. Ids come from the keys Name1 through Name<Count>.
			int count=int.Parse(ReadValue("Objects","Count"));
			if(count<=0)
				return null;
			string [] ids=new string[count];
			for(int i=0;i<count;i++)
			{
				ids[i]=ReadValue("Objects","Name"+(i+1));
			}
			return ids;
		}
		private string [] GetParents(string objectId)
		{
			// Split with no arguments breaks on whitespace, so a Parent value "A B" yields two
			// allowed parents.
			return ReadValue(GetFormatedSelectionObject(objectId),"Parent").Split();			
		}

		public bool NameIdPathIsPossible(string namedIdPath)
		{
			try
			{
				if(namedIdPath.StartsWith("/"))
				{
					namedIdPath=namedIdPath.Substring(1);
				}
				// Prefixing "none" means the first path element must list "none" among its
				// parents. For "/Drive/Axis" the loop walks [none, Drive, Axis] from the end: Axis
				// must list Drive, then Drive must list none, compared without regard to case.
				namedIdPath="none/"+namedIdPath;
				string [] ids=namedIdPath.Split(new char [] {'/'});
				for(int i=ids.Length-1;i>0;i--)
				{
					string id=ids[i];
					string [] parentIds=GetParents(id);
					bool found=false;
					string searchId=ids[i-1].ToUpper();
					for(int j=0;((j<parentIds.Length) && (!found));j++)
					{
						if(parentIds[j].ToUpper()==searchId)
							found=true;		
					}
					if(!found)
						return false;
				}
				return true;
			}
			catch(Exception)
			{
			}
			// Any exception thrown during the walk also yields false.
			return false;
		}
		public ArrayList GetAutoCreateObjectIds(string namedIdPath)
		{
			ArrayList autoCreateIds=new ArrayList();
			string[] ids=GetObjectIds();
			// This overload returns an empty list rather than null when no objects are listed.
			if(ids==null) return autoCreateIds;

			foreach(string oid in ids)
			{
				// An id qualifies when its Config.AutoCreate flag is true and the path extended by
				// that id passes NameIdPathIsPossible.
				if(GetAutoCreate(oid)&&NameIdPathIsPossible(namedIdPath+"/"+oid))
					autoCreateIds.Add(oid);
			}
			return autoCreateIds;
		}
		public string[] GetAutoCreateObjectIds()
		{
			string[] ids=GetObjectIds();
			if(ids==null) return null;
			int count=0;
			int i=0;
			// Selection here uses IsCreatable, meaning the section is present and Config.Enable is
			// true, not Config.AutoCreate. A first pass counts matches to size the array, a second
			// pass fills it in the same order, and no match gives null.
			for(i=0;i<ids.Length;i++)
			{
				if(IsCreatable(ids[i]))
				{
					count++;
				}
			}
			if(count==0) return null;
			string[] autocreated=new string[count];
			int pos=0;
			for(i=0;i<ids.Length;i++)
			{
				if(IsCreatable(ids[i]))
				{
					autocreated[pos]=ids[i];
					pos++;
				}
			}
			return autocreated;
		}

		public int GetDataTypeSize(string dataType,string objectId, string parameter)
		{
			try
			{
				if(dataType==null) return -1;
				// Matching is case-sensitive, so "int" or an unlisted type falls through to -1.
				// Sizes are in bytes; for example, DINT gives 4.
				switch(dataType)
				{
					case "STRING":
						return StringSize(objectId,parameter);
					case "BIT":
					case "BOOL":
					case "USINT":
					case "SINT":
					case "BYTE":
						return 1;
					case "WORD":
					case "UINT":
					case "INT":
						return 2;
					case "DWORD":
					case "UDINT":
					case "DINT":
					case "REAL":
					case "DT":
						return 4;
					case "LREAL":
						return 8;
			
				}
			}
			catch(Exception)
			{
			}
			return -1;
		}	
		
	}
}
