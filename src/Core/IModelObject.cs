namespace GarriFen.Core
{
    /// <summary>
    /// Marker for model objects (ModelObjectBase_Base implements it); it declares no members.
    /// </summary>
    public interface IModelObject
    {
    }
}
