using UnityEngine;

/// <summary>
/// Skill points flying back to the counter when a skill tree is reset: skillPointCount particles,
/// never more than the points returned. The trigger fires as the last one lands.
/// </summary>
public class ResetSkillTreeEffect : SkillPointExplosionEffect
{
	public int skillPointCount;

	protected override int ParticleCount
	{
		get
		{
			return Mathf.Min(skillPointCount, skillPointAmount);
		}
	}
}
