// Easy Save 3 replacement (not the paid asset): every key lives in one JSON file in
// Application.persistentDataPath, each value AES-encrypted under a key made from its settings' password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class ES3Settings
{
    internal readonly string password;

    /// <summary>
    /// The encryption type is ignored in this stub, which always uses AES; in Easy Save 3 the type
    /// chooses how the data is encrypted.
    /// </summary>
    public ES3Settings(ES3.EncryptionType encryptionType, string password)
    {
        this.password = password;
    }
}

public static class ES3
{
    public enum EncryptionType { AES }

    const string FileName = "SaveFile.es3";

    static readonly JsonSerializerSettings json = new JsonSerializerSettings
    {
        ContractResolver = new Resolver(),
        DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
    };

    /// <summary>Saves properties with private setters, and makes classes that lack a parameterless constructor.</summary>
    class Resolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            if (member is PropertyInfo info)
            {
                if (info.GetSetMethod(true) != null) p.Writable = true;
                else p.Ignored = true;
            }
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type type)
        {
            var c = base.CreateObjectContract(type);
            if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null)
            {
                c.DefaultCreator = () => FormatterServices.GetUninitializedObject(type);
                c.DefaultCreatorNonPublic = false;
            }
            return c;
        }
    }

    static string PathOf() => Path.Combine(UnityEngine.Application.persistentDataPath, FileName);

    static Dictionary<string, string> Read()
    {
        var file = PathOf();
        return File.Exists(file)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();
    }

    static Aes Cipher(ES3Settings settings)
    {
        var aes = Aes.Create();
        using (var sha = SHA256.Create())
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(settings?.password ?? ""));
        return aes;
    }

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        var all = Read();
        using (var aes = Cipher(settings))
        {
            aes.GenerateIV();
            var plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), json));
            var sealedBytes = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            all[key] = Convert.ToBase64String(aes.IV.Concat(sealedBytes).ToArray());
        }
        Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
        File.WriteAllText(PathOf(), JsonConvert.SerializeObject(all, Formatting.Indented));
    }

    public static T Load<T>(string key, ES3Settings settings)
    {
        if (!Read().TryGetValue(key, out var stored))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + FileName + "\"");
        var bytes = Convert.FromBase64String(stored);
        using (var aes = Cipher(settings))
        {
            aes.IV = bytes.Take(16).ToArray();
            var plain = aes.CreateDecryptor().TransformFinalBlock(bytes, 16, bytes.Length - 16);
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(plain), json);
        }
    }

    public static bool KeyExists(string key) => Read().ContainsKey(key);
    /// <summary>
    /// The settings are ignored in this stub, which always checks its single file; in Easy Save 3
    /// the settings also pick the file that is checked.
    /// </summary>
    public static bool KeyExists(string key, ES3Settings settings) => Read().ContainsKey(key);
}
