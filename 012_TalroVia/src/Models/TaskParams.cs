/*
 * Keeps a task's named arguments in a Hashtable, such as the auth, id, dto, query and correlation
 * id, with the keys given as constants. Callers write with Add and read with Get.
 */
using TalroVia.Helpers;
using System.Collections;
using System.Runtime.CompilerServices;

namespace TalroVia.Models;

public class TaskParams
{
    public const string KEY_AUTH = "auth";
    public const string KEY_ID = "id";
    public const string KEY_DTO = "dto";
    public const string KEY_QUERY = "query";
    public const string KEY_CorrId = "corrId";
    Hashtable parameterList = new Hashtable();
    /// <summary>
    /// Returns null for a missing key, so a missing entry and a stored null look the same. Keys are
    /// matched case-sensitively.
    /// </summary>
    public dynamic Get(string key)
    {
        if (parameterList.ContainsKey(key))
            return parameterList[key];
        else
            return null;
    }

    /// <summary>
    /// Refuses null only for the "dto" and "id" keys; all other keys take null. Adding an existing
    /// key replaces its value.
    /// </summary>
    public void Add(string key, dynamic value)
    {
        if (key == KEY_DTO && value == null)
        {
            throw (new InvalidOperationException("Gönderilen değer null olamaz."));
        }

        if (key == KEY_ID && value == null)
        {
            throw (new InvalidOperationException("Id null olamaz."));
        }

        if (parameterList.ContainsKey(key))
            parameterList[key] = value;
        else
            parameterList.Add(key, value);
    }

    /// <summary>
    /// Copies by re-adding each entry through Add, so the null rules run again. The copy shares the
    /// stored objects, but its Hashtable is its own.
    /// </summary>
    public TaskParams Clone()
    {
        TaskParams parameters = new TaskParams();
        if (parameterList.isAssigned())
        {
            foreach (var k in parameterList.Keys)
            {
                parameters.Add(k.ToString(), parameterList[k]);
            }

        }
        return parameters;
    }
}
