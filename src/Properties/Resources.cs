namespace Buildistic.Properties
{
}
