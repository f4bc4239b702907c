// Stand-in for the Facebook SDK for Unity: only the namespace MenuUIManager names; nothing in it is used.
namespace Facebook.Unity
{
}
