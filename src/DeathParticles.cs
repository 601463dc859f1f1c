/*
 * Starts emitting as soon as it is ready and frees itself when its finished handler runs.
 */
using Godot;

public partial class DeathParticles : GpuParticles2D
{
	public override void _Ready()
	{
		Emitting = true;
	}

	public override void _Process(double delta)
	{
	}

	public void onFinished(){
		QueueFree();
	}
}
