/*
 * A settings asset, made from the editor's create menu, that binds the entity animation settings
 * into the Zenject container for injection.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "AnimationSettings", menuName = "Installers/AnimationSettings")]
public class AnimationSettings : ScriptableObjectInstaller<AnimationSettings>
{
    public Entity.Settings.Animation EntityAnimationSettings;
    
    public override void InstallBindings()
    {
        Container.BindInstance(EntityAnimationSettings);
    }
}
