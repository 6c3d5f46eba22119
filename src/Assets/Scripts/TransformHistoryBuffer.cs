/*
 * Delays a transform by a fixed number of samples. AddSample stores the local position and
 * rotation in a ring buffer, and Position and Rotation return the first sample until the buffer
 * has wrapped, then the oldest sample. A length of zero or less disables buffering, so the latest
 * sample is returned.
 */
using UnityEngine;

public sealed class TransformHistoryBuffer
{
    private class TrafoStruct { public Vector3 position; public Quaternion rotation; }

    private readonly TrafoStruct[] m_buffer;
    private TrafoStruct m_value;

    private int m_nextFree;
    private bool m_bufferFilled;

    public TransformHistoryBuffer(int length)
    {
        m_buffer = length > 0 ? new TrafoStruct[length] : null;
        m_value = new TrafoStruct();
        m_nextFree = 0;
        m_bufferFilled = false;
    }

    public void AddSample(Transform trafo)
    {
        m_value = new TrafoStruct() { position = trafo.localPosition, rotation = trafo.localRotation };

        if (m_buffer == null)
            return;

        // circular buffer
        m_buffer[m_nextFree] = m_value;
        var index = m_nextFree++;
        m_nextFree %= m_buffer.Length;

        // The write index exceeds the next free slot only when the index wraps, which marks the
        // buffer as full.
        if (index > m_nextFree)
            m_bufferFilled = true;

        // With length 3 and four samples, sample 4 was written to slot 0 and slot 1 holding sample
        // 2 is returned.
        m_value = m_buffer[m_bufferFilled ? m_nextFree : 0];
    }

    public Vector3 Position => m_value.position;
    public Quaternion Rotation => m_value.rotation;
}
