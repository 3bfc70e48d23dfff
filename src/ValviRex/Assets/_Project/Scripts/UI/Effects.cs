// The namespace Effects that UIStorage names in its usings; none of its types is left in these sources.
namespace Effects
{
}
