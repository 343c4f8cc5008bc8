// Stands in for Unity namespaces the app imports but uses nothing from: one small type each.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
