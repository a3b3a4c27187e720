// Stand-in for the FPS counter utility: AverageFPS over the last second of frames the loop ran (Time.unscaledDeltaTime).
using System;
using System.Collections.Generic;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    /// <summary>Seconds of frames averaged.</summary>
    private const float averagingTime = 1f;

    private readonly Queue<float> frames = new Queue<float>();
    private float sum;

    public int AverageFPS { get; private set; }

    private void OnEnable()
    {
        frames.Clear();
        sum = 0f;
        AverageFPS = 0;
    }

    private void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (dt <= 0f) return;
        frames.Enqueue(dt);
        sum += dt;
        while (frames.Count > 1 && sum - frames.Peek() >= averagingTime)
        {
            sum -= frames.Dequeue();
        }
        AverageFPS = (int)Math.Round(frames.Count / sum);
    }
}
