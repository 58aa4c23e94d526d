// The native side of the Oboe library for Unity: the entry points that src/Wrapper.cs calls.
// A handle is the address of the C++ object; a C# bool crosses as a 4-byte int.

#include <oboe/Oboe.h>

#include <algorithm>
#include <cstdint>
#include <cstdio>
#include <memory>
#include <mutex>
#include <vector>

// Guards the sources' lists, the clips and the renderers against the device's thread.
static std::mutex guard;

struct OboeAudioClip
{
    std::vector<float> buffer;
    int32_t            frames   = 0;
    int32_t            channels = 0;
};

struct OboeAudioClipRenderer
{
    OboeAudioClip *clip;
    bool           rendering;
    bool           looping;
    bool           oneShot;
    int32_t        frame = 0;

    // Adds one clip frame into each output frame, output channel c taking clip channel
    // c % clip channels, so a mono clip plays on every channel.
    void render(float *output, int32_t outputChannels, int32_t numFrames)
    {
        for (int32_t i = 0; i < numFrames && rendering; i++)
        {
            if (frame >= 0 && frame < clip->frames)
            {
                for (int32_t c = 0; c < outputChannels; c++)
                {
                    output[i * outputChannels + c] += clip->buffer[frame * clip->channels + c % clip->channels];
                }
            }

            // At the end a looping renderer goes on from frame 0; any other stops there.
            if (++frame >= clip->frames)
            {
                frame     = 0;
                rendering = looping;
            }
        }
    }
};

struct OboeAudioSource : oboe::AudioStreamDataCallback
{
    std::shared_ptr<oboe::AudioStream>   stream;
    std::vector<OboeAudioClipRenderer *> renderers;

    oboe::DataCallbackResult onAudioReady(oboe::AudioStream *audioStream, void *audioData, int32_t numFrames) override
    {
        auto output   = static_cast<float *>(audioData);
        auto channels = audioStream->getChannelCount();
        std::fill(output, output + numFrames * channels, 0.0f);

        std::lock_guard<std::mutex> lock(guard);
        for (auto renderer : renderers)
        {
            renderer->render(output, channels, numFrames);
        }

        // A one-shot that has played is deleted here: nothing else holds it.
        for (auto it = renderers.begin(); it != renderers.end();)
        {
            if ((*it)->oneShot && !(*it)->rendering)
            {
                delete *it;
                it = renderers.erase(it);
            }
            else
            {
                ++it;
            }
        }
        return oboe::DataCallbackResult::Continue;
    }
};

extern "C"
{
    OboeAudioSource *OboeAudioSource_Ctor()
    {
        return new OboeAudioSource();
    }

    // Opens and starts a stereo float stream; message receives the result's text, cut to
    // bufferSize bytes with its closing zero, and the result's number is returned (0 is OK).
    int32_t OboeAudioSource_Create(OboeAudioSource *source, int32_t sampleRate, int32_t performanceMode, int32_t sharingMode,
                                   int32_t audioApi, char *message, int32_t bufferSize)
    {
        oboe::AudioStreamBuilder builder;
        auto result = builder.setDirection(oboe::Direction::Output)
                          ->setFormat(oboe::AudioFormat::Float)
                          ->setChannelCount(2)
                          ->setSampleRate(sampleRate)
                          ->setPerformanceMode(static_cast<oboe::PerformanceMode>(performanceMode))
                          ->setSharingMode(static_cast<oboe::SharingMode>(sharingMode))
                          ->setAudioApi(static_cast<oboe::AudioApi>(audioApi))
                          ->setDataCallback(source)
                          ->openStream(source->stream);
        if (result == oboe::Result::OK) result = source->stream->requestStart();

        std::snprintf(message, bufferSize, "%s", oboe::convertToText(result));
        return static_cast<int32_t>(result);
    }

    // Stops the stream first, so the device's thread no longer runs, then deletes the source with
    // the one-shots it still holds.
    void OboeAudioSource_Dtor(OboeAudioSource *source)
    {
        if (source->stream)
        {
            source->stream->requestStop();
            source->stream->close();
        }
        for (auto renderer : source->renderers)
        {
            if (renderer->oneShot) delete renderer;
        }
        delete source;
    }

    void OboeAudioSource_AddRenderer(OboeAudioSource *source, OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        source->renderers.push_back(renderer);
    }

    void OboeAudioSource_RemoveRenderer(OboeAudioSource *source, OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        auto &renderers = source->renderers;
        renderers.erase(std::remove(renderers.begin(), renderers.end(), renderer), renderers.end());
    }

    int32_t OboeAudioSource_GetRendererCount(OboeAudioSource *source)
    {
        std::lock_guard<std::mutex> lock(guard);
        return static_cast<int32_t>(source->renderers.size());
    }


    OboeAudioClip *OboeAudioClip_Ctor()
    {
        return new OboeAudioClip();
    }

    void OboeAudioClip_Dtor(OboeAudioClip *clip)
    {
        std::lock_guard<std::mutex> lock(guard);
        delete clip;
    }

    // Drops any earlier buffer and holds frames times channels interleaved floats.
    void OboeAudioClip_Alloc(OboeAudioClip *clip, int32_t frames, int32_t channels)
    {
        std::lock_guard<std::mutex> lock(guard);
        clip->buffer   = std::vector<float>(static_cast<size_t>(frames) * channels);
        clip->frames   = frames;
        clip->channels = channels;
    }

    int32_t OboeAudioClip_GetFrames(OboeAudioClip *clip)
    {
        std::lock_guard<std::mutex> lock(guard);
        return clip->frames;
    }

    int32_t OboeAudioClip_GetChannels(OboeAudioClip *clip)
    {
        std::lock_guard<std::mutex> lock(guard);
        return clip->channels;
    }

    float *OboeAudioClip_GetBuffer(OboeAudioClip *clip)
    {
        std::lock_guard<std::mutex> lock(guard);
        return clip->buffer.data();
    }

    void OboeAudioClip_Free(OboeAudioClip *clip)
    {
        std::lock_guard<std::mutex> lock(guard);
        clip->buffer   = std::vector<float>();
        clip->frames   = 0;
        clip->channels = 0;
    }


    OboeAudioClipRenderer *OboeAudioClipRenderer_Ctor(OboeAudioClip *clip, int32_t rendering, int32_t looping, int32_t oneShot)
    {
        return new OboeAudioClipRenderer{clip, rendering != 0, looping != 0, oneShot != 0};
    }

    void OboeAudioClipRenderer_Dtor(OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        delete renderer;
    }

    void OboeAudioClipRenderer_SetLooping(OboeAudioClipRenderer *renderer, int32_t looping)
    {
        std::lock_guard<std::mutex> lock(guard);
        renderer->looping = looping != 0;
    }

    int32_t OboeAudioClipRenderer_GetLooping(OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        return renderer->looping;
    }

    void OboeAudioClipRenderer_SetRendering(OboeAudioClipRenderer *renderer, int32_t rendering)
    {
        std::lock_guard<std::mutex> lock(guard);
        renderer->rendering = rendering != 0;
    }

    int32_t OboeAudioClipRenderer_GetRendering(OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        return renderer->rendering;
    }

    OboeAudioClip *OboeAudioClipRenderer_GetAudioClip(OboeAudioClipRenderer *renderer)
    {
        return renderer->clip;
    }

    void OboeAudioClipRenderer_SetCurrentFrame(OboeAudioClipRenderer *renderer, int32_t frame)
    {
        std::lock_guard<std::mutex> lock(guard);
        renderer->frame = frame;
    }

    int32_t OboeAudioClipRenderer_GetCurrentFrame(OboeAudioClipRenderer *renderer)
    {
        std::lock_guard<std::mutex> lock(guard);
        return renderer->frame;
    }
}
