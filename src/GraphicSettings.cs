/*
 * A settings asset installer that binds the graphic settings for entities and for the entity
 * manager into the Zenject container, so both can be injected by type.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

[CreateAssetMenu(fileName = "GraphicSettings", menuName = "Installers/GraphicSettings")]
public class GraphicSettings : ScriptableObjectInstaller<GraphicSettings>
{
    public Entity.Settings.Graphic EntityGraphicSettings;
    public EntityManager.Settings.Graphic EntityManagerGraphicSettings;
    
    public override void InstallBindings()
    {
        Container.BindInstance(EntityGraphicSettings);
        Container.BindInstance(EntityManagerGraphicSettings);
    }
}
