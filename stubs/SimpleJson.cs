// Stand-in for the SimpleJson library, which no registry serves here: hands on to Newtonsoft.Json.
using Newtonsoft.Json;

public static class SimpleJson
{
  public static string SerializeObject(object value)
  {
    return JsonConvert.SerializeObject(value);
  }

  public static T DeserializeObject<T>(string json)
  {
    return JsonConvert.DeserializeObject<T>(json);
  }
}
