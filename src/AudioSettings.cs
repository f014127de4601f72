/*
 * An audio settings installer asset whose InstallBindings registers nothing.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "AudioSettings", menuName = "Installers/AudioSettings")]
public class AudioSettings : ScriptableObjectInstaller<AudioSettings>
{
    public override void InstallBindings()
    {
    }
}
