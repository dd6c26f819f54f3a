namespace HooksService.Model.Interfaces
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Declares regex-based JSON parsing: matching objects in text and reading one key's value.
    /// </summary>
    public interface IJsonHelper
    {
        MatchCollection GetJsonMatchCollection(string json);
        string GetValueFromMatch(Match m, string key);
    }
}
