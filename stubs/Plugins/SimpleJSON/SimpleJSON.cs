// Stands in for the SimpleJSON library's namespace. src only imports it (ShopData.cs,
// VirtualCurrencyMan.cs) and reads its JSON with LitJson, and C# knows a namespace only by a type
// declared in it, so it holds this one empty type.
namespace SimpleJSON
{
    internal static class NamespaceAnchor
    {
    }
}
