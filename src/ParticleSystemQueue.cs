/// <summary>
/// Pool queue of ParticleSystemRecyclable instances.
/// </summary>
public class ParticleSystemQueue : RecycleQueue<ParticleSystemRecyclable>
{

}
