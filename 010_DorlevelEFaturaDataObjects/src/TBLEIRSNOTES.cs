/*
 * Holds one note as five named values in the TBLBASE store: three strings (CAPTION, DESCRIPTION,
 * NOTE) and two nullable ints (EIRSMASINC, TAG). Each getter reads by a key equal to the property
 * name and casts, and each setter writes back under the same key. A stored value of another type,
 * such as a boxed long under TAG, makes the cast throw InvalidCastException.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Dorlevel.EFatura.DataObjects
{
	/// <summary>
	/// The class is COM-visible, but ComVisible(false) hides all five properties from COM.
	/// </summary>
	[ComVisible(true)]
    public class TBLEIRSNOTES : TBLBASE
    {
	[ComVisible(false)]
    [TableType]
	public string CAPTION
	{
		get
   		{
   			object val = GetPropertyValue("CAPTION");

   			if (val != null)
   			{
   				return (string)val;
   			}
   			else
   				return null;
		}
   		set
   		{
      		this.SetPropertyValue("CAPTION", value);
   	    }
	}

	[ComVisible(false)]
    [TableType]
	public string DESCRIPTION
	{
		get
   		{
   			object val = GetPropertyValue("DESCRIPTION");

   			if (val != null)
   			{
   				return (string)val;
   			}
   			else
   				return null;
		}
   		set
   		{
      		this.SetPropertyValue("DESCRIPTION", value);
   	    }
	}

	[ComVisible(false)]
    [TableType]
	public int? EIRSMASINC
	{
		get
   		{
   			object val = GetPropertyValue("EIRSMASINC");

   			if (val != null)
   			{
   				return (int?)val;
   			}
   			else
   				return null;
		}
   		set
   		{
      		this.SetPropertyValue("EIRSMASINC", value);
   	    }
	}

	[ComVisible(false)]
    [TableType]
	public string NOTE
	{
		get
   		{
   			object val = GetPropertyValue("NOTE");

   			if (val != null)
   			{
   				return (string)val;
   			}
   			else
   				return null;
		}
   		set
   		{
      		this.SetPropertyValue("NOTE", value);
   	    }
	}

	[ComVisible(false)]
    [TableType]
	public int? TAG
	{
		get
   		{
   			object val = GetPropertyValue("TAG");

   			if (val != null)
   			{
   				return (int?)val;
   			}
   			else
   				return null;
		}
   		set
   		{
      		this.SetPropertyValue("TAG", value);
   	    }
	}
    }
}
