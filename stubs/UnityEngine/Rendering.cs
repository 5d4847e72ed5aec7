namespace UnityEngine
{
    public class Material : Object { }
    public class Texture : Object { }
    public class Sprite : Object { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class Camera : Behaviour { }
    public class TextMesh : Component { }
    public class ParticleSystem : Component { }
    public class MaterialPropertyBlock { }
}
namespace UnityEngine
{
    public class Texture2D : Texture { }
}
