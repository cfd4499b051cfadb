// Stand-in for Unity 2 (Microsoft.Practices.Unity), which no registry serves: the names the tree uses,
// handing on to the served Unity 5 container (namespace Unity).
namespace Microsoft.Practices.Unity
{
    using global::Unity;

    public interface IUnityContainer : global::Unity.IUnityContainer
    {
    }

    public class UnityContainer : global::Unity.UnityContainer, IUnityContainer
    {
        public UnityContainer()
        {
            this.RegisterInstance<IUnityContainer>(this);
        }
    }
}
