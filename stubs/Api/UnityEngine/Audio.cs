// Stand-in for UnityEngine.Audio: a mixer with named groups.
namespace UnityEngine.Audio;

public class AudioMixerGroup : Object { }

public class AudioMixer : Object
{
    private readonly AudioMixerGroup[] groups;
    /// <summary>
    /// Unity's AudioMixer has no constructor like this one, because its mixers are assets built in
    /// the editor.
    /// </summary>
    public AudioMixer(params string[] groupNames) => groups = groupNames.Select(n => new AudioMixerGroup { name = n }).ToArray();
    public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.StartsWith(subPath)).ToArray();
}
