// Stands in for the SimpleJSON library's namespace. src only imports it (ShopData.cs,
// VirtualCurrencyMan.cs) and reads its JSON with LitJson, so it is declared here with nothing in it.
namespace SimpleJSON
{
}
