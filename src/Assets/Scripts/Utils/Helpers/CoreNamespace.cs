// ThrowableObject, Money and Intelligence have "using Core;" but take nothing from it; the namespace is declared
// (empty) so that the directive resolves.
namespace Core
{
}
