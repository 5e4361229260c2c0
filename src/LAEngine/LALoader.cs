namespace LAEngine;

using System.IO;
using Newtonsoft.Json.Linq;

// ОБЪЕКТ ЗАГРУЗЧИКА JSON-ФАЙЛА
public class LALoader
{
    internal string path;
    internal JToken data;

    public LALoader(string path)
    {
        this.path = path;
        data = JToken.Parse(File.ReadAllText(path));
    }

    // Значение по пути JSONPath
    public T GetValue<T>(string jpath) => data.SelectToken(jpath).ToObject<T>();

    // Замена значения по пути JSONPath
    public void SetValue<T>(string jpath, T value) => data.SelectToken(jpath).Replace(JToken.FromObject(value));

    // Запись файла обратно
    public void SaveFile() => File.WriteAllText(path, data.ToString());
}
