/*
 * Generates Snowflake-style 64-bit identifiers as decimal strings. Each id packs milliseconds
 * since _epoch shifted left 22 bits, the configured worker id in bits 12–21, and a per-millisecond
 * sequence in bits 0–11. CreateUniqueIdAsync tries a distributed lock without waiting and calls
 * NextId whether or not it obtained the handle. Within the process, the _lock monitor serializes
 * NextId, which owns _sequence and _lastTimestamp.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;

namespace Oblalix.Web.Common;

public class UniqueIdHelper : IUniqueIdHelper, ISingletonDependency
{
    // ===== 位数分配 =====
    // 64 位:
    // ---------------------------------------------------
    // | 1 bit |      41 bits 时间戳     | 10 bits WorkerId | 12 bits Sequence |
    // ---------------------------------------------------
    private readonly IAbpDistributedLock _distributedLock;
    private readonly long _workerId;
    
    private const int WorkerIdBits = 10;   // 0~1023
    private const int SequenceBits = 12;   // 0~4095

    /// <summary>
    /// -1L &lt;&lt; 10 clears the low 10 bits, and XOR with -1L keeps only those bits, giving 1023.
    /// The same form gives SequenceMask = 4095.
    /// </summary>
    private const long MaxWorkerId = -1L ^ (-1L << WorkerIdBits);  
    private const long SequenceMask = -1L ^ (-1L << SequenceBits);

    private const int WorkerIdShift = SequenceBits; // 12
    private const int TimestampLeftShift = SequenceBits + WorkerIdBits; // 22

    private static readonly DateTime _epoch = new(2023,1,1,0,0,0,DateTimeKind.Utc);

    private long _sequence = 0L;       // 当前毫秒内的序列号
    private long _lastTimestamp = -1L; // 上次时间戳
    private readonly object _lock = new();

    public UniqueIdHelper(IAbpDistributedLock distributedLock, IOptions<UniqueIdOptions> options)
    {
        _distributedLock = distributedLock;
        _workerId = options.Value.WorkerId;
        // A worker id outside 0–1023 would spill into the timestamp bits, so construction throws.
        if (_workerId < 0 || _workerId > MaxWorkerId)
            throw new ArgumentOutOfRangeException(nameof(UniqueIdOptions.WorkerId), $"WorkerId 必须在 0~{MaxWorkerId}");
    }
    
    public async Task<string> CreateUniqueIdAsync()
    {
        // 强一致分布式锁
        var handle = await _distributedLock.TryAcquireAsync("UniqueIdHelper:Snowflake", TimeSpan.Zero);
        
        try
        {
            return NextId().ToString();
        }
        finally
        {
            if (handle != null)
                await handle.DisposeAsync();
        }
    }
    private long NextId()
    {
        lock (_lock)
        {
            var timestamp = CurrentMillis();

            // 检测时钟回拨
            if (timestamp < _lastTimestamp)
            {
                var diff = _lastTimestamp - timestamp;
                if (diff <= 5)
                {
                    // 等一会再取时间
                    Thread.Sleep((int)diff);
                    timestamp = CurrentMillis();
                    if (timestamp < _lastTimestamp)
                        throw new InvalidOperationException($"时钟回拨仍存在，差值 {diff}ms");
                }
                else
                {
                    throw new InvalidOperationException($"检测到异常的时钟回拨: {diff}ms");
                }
            }

            if (timestamp == _lastTimestamp)
            {
                // Masking wraps 4095 + 1 to 0, which means 4096 ids were issued this millisecond.
                // Generation then spins into the next millisecond and keeps sequence 0 for it.
                _sequence = (_sequence + 1) & SequenceMask;
                if (_sequence == 0)
                {
                    // 毫秒内序列号耗尽 -> 等待下一毫秒
                    timestamp = WaitNextMillis(timestamp);
                }
            }
            else
            {
                // 新的毫秒，序列号归零
                _sequence = 0L;
            }

            _lastTimestamp = timestamp;

            // Example: timestamp 1000, worker 1 and sequence 5 give 4194304000 | 4096 | 5 =
            // 4194308101.
            return (timestamp << TimestampLeftShift) |
                   (_workerId << WorkerIdShift) |
                   _sequence;
        }
    }

    /// <summary>
    /// Fractional milliseconds are truncated by the long cast.
    /// </summary>
    private static long CurrentMillis() =>
        (long)(DateTime.UtcNow - _epoch).TotalMilliseconds;

    /// <summary>
    /// Busy-waits until the clock passes lastTimestamp, re-reading it after each short spin.
    /// </summary>
    private static long WaitNextMillis(long lastTimestamp)
    {
        var ts = CurrentMillis();
        while (ts <= lastTimestamp)
        {
            Thread.SpinWait(64); // 自旋，避免Sleep过长
            ts = CurrentMillis();
        }
        return ts;
    }
}
