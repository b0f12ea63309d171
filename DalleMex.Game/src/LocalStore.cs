/*
 * File storage under Application.persistentDataPath, in two versions. DummyLocalStore ignores
 * saves and returns nothing for raw JSON. LocalStore writes and reads text, bytes, JSON and
 * binary-formatted objects. JSON saves go through the plain parser and JSON loads through the
 * polymorph parser. Reads retry up to three times, a second apart, on IOException. Most failures
 * are logged and turned into null, empty or default results instead of being thrown; binary saves
 * and loads are the exception and can throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using UnityEngine;

public class DummyLocalStore : ILocalStore
{
    public DummyLocalStore()
    {
    }

    /// <summary>
    /// Returns null, whereas LocalStore.LoadJson returns an empty string for a missing file.
    /// </summary>
    public string LoadJson(string fileName)
    {
        return null;
    }

    public void SaveJson(string fileName, object data)
    {
    }

    public void SaveTxt(string json, string data)
    {
    }

    public T LoadJson<T>(string fileName)
    {
        return JsonUtility.FromJson<T>(string.Empty);
    }
}

public class LocalStore : ILocalStore
{
    private readonly IJsonParser _jsonSerializer;
    private readonly IJsonParser _polymorphJsonSerializer;

    public LocalStore(IJsonParser jsonSerializer, IJsonParser polymorphJsonSerializer)
    {
        _jsonSerializer = jsonSerializer;
        _polymorphJsonSerializer = polymorphJsonSerializer;
    }

    public void SaveBinary(object data, string fileName)
    {
        var bf = new BinaryFormatter();
        // Every method builds its path the same way: persistentDataPath + "/" + fileName.
        // File.Create overwrites any existing file.
        using (var file = File.Create(Application.persistentDataPath + "/" + fileName))
        {
            bf.Serialize(file, data);
        }
    }

    public bool Lookup(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        return File.Exists(filePath);
    }

    /// <summary>
    /// Unlike the other methods, this one is static. It returns null when the file is missing, and
    /// a type that SaveTypesBinder rejects comes out as a SerializationException from Deserialize.
    /// </summary>
    public static object LoadBinary(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        object data = null;
        if (File.Exists(filePath))
        {
            var bf = new BinaryFormatter { Binder = new SaveTypesBinder() };
            using (var file = File.Open(filePath, FileMode.Open))
            {
                data = bf.Deserialize(file);
            }
        }
        return data;
    }

    /// <summary>
    /// A save file may only hold this game's types, primitives, strings, and arrays and lists of
    /// them; any other type in the file stops the load.
    /// </summary>
    private class SaveTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // With throwOnError set to true, Type.GetType throws when the named type cannot be
            // found, so unknown types also stop the load.
            var type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsSaveType(type))
                throw new SerializationException($"Not a save type: {typeName}");
            return type;
        }

        /// <summary>
        /// Recurses through element types: string[][] checks string, and List&lt;int&gt;[] checks
        /// List&lt;int&gt; and then int. Any generic other than List&lt;&gt;, such as
        /// Dictionary&lt;,&gt;, is refused even if its arguments would pass.
        /// </summary>
        private static bool IsSaveType(Type type)
        {
            if (type.IsArray)
                return IsSaveType(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSaveType(type.GetGenericArguments()[0]);
            // Game types are those defined in the assembly of LocalStore or the assembly of
            // Session.
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(LocalStore).Assembly || type.Assembly == typeof(Session).Assembly;
        }
    }

    /// <summary>
    /// Deleting a missing file does nothing.
    /// </summary>
    public void Delete(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        if (File.Exists(filePath))
            File.Delete(filePath);
    }

    public void SaveTxt(string fileName, string data)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        // Only IOException is caught; other exceptions, such as UnauthorizedAccessException, reach
        // the caller.
        try
        {
            File.WriteAllText(filePath, data);
        }
        catch (IOException e)
        {
            Log.Error($"Write IOException: {filePath}, {e.Message}");
        }
    }

    public void SaveBytes(string fileName, byte[] data)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        try
        {
            File.WriteAllBytes(filePath, data);
        }
        catch (IOException e)
        {
            Log.Error($"Write IOException: {filePath}, {e.Message}");
        }
    }

    public byte[] LoadBytes(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        byte[] data = null;
        if (File.Exists(filePath))
        {
            // With three tries and a 1000 ms delay, a file that stays locked blocks the calling
            // thread for about two seconds (two sleeps) before the error is logged and null is
            // returned.
            const int delayMs = 1000;
            const int maxTries = 3;
            for (var i = 1; i <= maxTries; i++)
            {
                try
                {
                    data = File.ReadAllBytes(filePath);
                    break;
                }
                catch (IOException e)
                {
                    if (i < maxTries)
                    {
                        Thread.Sleep(delayMs);
                    }
                    else
                    {
                        Log.Error($"Read IOException: {filePath}, {e.Message}");
                        break;
                    }
                }
            }
        }
        return data;
    }

    public void SaveJson(string fileName, object data)
    {
        // A serializer exception leaves json empty, and empty text is never written, so a failed
        // save leaves the old file in place.
        var json = string.Empty;
        try
        {
            json = _jsonSerializer.SerializeObject(data);
        }
        catch (System.Exception e)
        {
            Log.Error($"Zlyhal serialize {fileName}: {e.Message}");
        }

        if (!string.IsNullOrEmpty(json))
            SaveTxt(fileName, json);
    }

    public T LoadJson<T>(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        var data = string.Empty;
        if (File.Exists(filePath))
        {
            for (var i = 1; i <= 3; i++)
            {
                try
                {
                    data = File.ReadAllText(filePath);
                    break;
                }
                catch (IOException e)
                {
                    if (i < 3)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        Log.Error($"Read IOException: {filePath}, {e.Message}");
                        break;
                    }
                }
            }
        }

        var o = default(T);
        // data stays empty when the file is missing, unreadable or empty, and default(T) is then
        // returned without parsing; a parse error is logged and also gives default(T).
        if (data != string.Empty)
        {
            try
            {
                o = _polymorphJsonSerializer.DeserializeObject<T>(data);
            }
            catch (System.Exception e)
            {
                Log.Error($"Zlyhal parse: {filePath}, {e.Message}");
            }
        }
        return o;
    }

    /// <summary>
    /// Uses the same read-and-retry steps as LoadJson&lt;T&gt; but returns the raw text, or an
    /// empty string for a missing or unreadable file.
    /// </summary>
    public string LoadJson(string fileName)
    {
        var filePath = Application.persistentDataPath + "/" + fileName;
        var data = string.Empty;
        if (File.Exists(filePath))
        {
            for (var i = 1; i <= 3; i++)
            {
                try
                {
                    data = File.ReadAllText(filePath);
                    break;
                }
                catch (IOException e)
                {
                    if (i < 3)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        Log.Error($"Read IOException: {filePath}, {e.Message}");
                        break;
                    }
                }
            }
        }
        return data;
    }
}
