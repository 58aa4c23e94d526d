// Stand-in for Oboe and the audio device, not Oboe itself: only the members that native/ calls.
// A started stream calls its data callback from a thread of its own, one burst at a time, paced in
// real time by its sample rate; when OBOE_STUB_OUTPUT names a file, every buffer it was handed is
// written there as raw interleaved 32-bit floats, standing in for the speaker.

#pragma once

#include <atomic>
#include <chrono>
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <memory>
#include <thread>
#include <vector>

namespace oboe
{
    enum class Result : int32_t
    {
        OK               = 0,
        ErrorInvalidRate = -880
    };

    enum class Direction : int32_t { Output = 0 };
    enum class AudioFormat : int32_t { Float = 2 };
    enum class PerformanceMode : int32_t { None = 10, PowerSaving = 11, LowLatency = 12 };
    enum class SharingMode : int32_t { Exclusive = 0, Shared = 1 };
    enum class AudioApi : int32_t { Unspecified = 0, OpenSLES = 1, AAudio = 2 };
    enum class DataCallbackResult : int32_t { Continue = 0 };

    inline const char *convertToText(Result result)
    {
        return result == Result::OK ? "OK" : "ErrorInvalidRate";
    }

    class AudioStream;

    class AudioStreamDataCallback
    {
    public:
        virtual ~AudioStreamDataCallback() = default;
        virtual DataCallbackResult onAudioReady(AudioStream *audioStream, void *audioData, int32_t numFrames) = 0;
    };

    class AudioStream
    {
    public:
        AudioStream(int32_t channelCount, int32_t sampleRate, AudioStreamDataCallback *dataCallback)
            : channelCount(channelCount), sampleRate(sampleRate), dataCallback(dataCallback)
        {
        }

        ~AudioStream() { close(); }

        int32_t getChannelCount() const { return channelCount; }

        Result requestStart()
        {
            if (running.exchange(true)) return Result::OK;

            auto path = std::getenv("OBOE_STUB_OUTPUT");
            thread    = std::thread(&AudioStream::run, this, path ? std::fopen(path, "wb") : nullptr);
            return Result::OK;
        }

        Result requestStop()
        {
            running = false;
            if (thread.joinable()) thread.join();
            return Result::OK;
        }

        Result close() { return requestStop(); }

    private:
        // Frames handed to the data callback at a time.
        static const int32_t kBurst = 192;

        void run(std::FILE *output)
        {
            auto buffer = std::vector<float>(kBurst * channelCount);
            auto period = std::chrono::nanoseconds(1000000000LL * kBurst / sampleRate);
            auto next   = std::chrono::steady_clock::now();

            while (running)
            {
                dataCallback->onAudioReady(this, buffer.data(), kBurst);
                if (output) std::fwrite(buffer.data(), sizeof(float), buffer.size(), output);

                next += period;
                std::this_thread::sleep_until(next);
            }

            if (output) std::fclose(output);
        }

        int32_t                  channelCount;
        int32_t                  sampleRate;
        AudioStreamDataCallback *dataCallback;
        std::atomic<bool>        running{false};
        std::thread              thread;
    };

    class AudioStreamBuilder
    {
    public:
        AudioStreamBuilder *setDirection(Direction) { return this; }
        AudioStreamBuilder *setFormat(AudioFormat) { return this; }
        AudioStreamBuilder *setPerformanceMode(PerformanceMode) { return this; }
        AudioStreamBuilder *setSharingMode(SharingMode) { return this; }
        AudioStreamBuilder *setAudioApi(AudioApi) { return this; }
        AudioStreamBuilder *setChannelCount(int32_t count) { channelCount = count; return this; }
        AudioStreamBuilder *setSampleRate(int32_t rate) { sampleRate = rate; return this; }
        AudioStreamBuilder *setDataCallback(AudioStreamDataCallback *callback) { dataCallback = callback; return this; }

        // The device takes 8000 to 192000 Hz; 0 leaves the choice to it.
        Result openStream(std::shared_ptr<AudioStream> &stream)
        {
            auto rate = sampleRate == 0 ? 48000 : sampleRate;
            if (rate < 8000 || rate > 192000) return Result::ErrorInvalidRate;

            stream = std::make_shared<AudioStream>(channelCount, rate, dataCallback);
            return Result::OK;
        }

    private:
        int32_t                  channelCount = 2;
        int32_t                  sampleRate   = 0;
        AudioStreamDataCallback *dataCallback = nullptr;
    };
}
