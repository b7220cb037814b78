/*
 * Part of the stand-ins for the device's USB-over-IP libraries (see ipmxusb_sender.c): the managed
 * callback of RxMgr_StartServer / TxMgr_StartReceiver is called in order on one native thread,
 * never on the caller's thread, as the managed side expects of the real libraries.
 */
#ifndef IPMXUSB_EVENTS_H
#define IPMXUSB_EVENTS_H

#include <pthread.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define EVENT_QUEUE_SIZE 32

typedef void (*event_callback)(int eEvent, const char *szParams);

static struct {
    pthread_mutex_t lock;
    pthread_cond_t wake;
    struct { int id; char params[256]; } queue[EVENT_QUEUE_SIZE];
    int head, count, running;
    pthread_t thread;
    event_callback callback;
} ev = { .lock = PTHREAD_MUTEX_INITIALIZER, .wake = PTHREAD_COND_INITIALIZER };

static void *event_loop(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&ev.lock);
    for (;;) {
        while (ev.count == 0 && ev.running)
            pthread_cond_wait(&ev.wake, &ev.lock);
        if (ev.count == 0)
            break; /* stopped, and every posted event delivered */
        int id = ev.queue[ev.head].id;
        char params[256];
        memcpy(params, ev.queue[ev.head].params, sizeof params);
        ev.head = (ev.head + 1) % EVENT_QUEUE_SIZE;
        ev.count--;
        pthread_mutex_unlock(&ev.lock);
        ev.callback(id, params);
        pthread_mutex_lock(&ev.lock);
    }
    pthread_mutex_unlock(&ev.lock);
    return NULL;
}

static void events_start(event_callback callback)
{
    pthread_mutex_lock(&ev.lock);
    if (!ev.running) {
        ev.callback = callback;
        ev.running = 1;
        pthread_create(&ev.thread, NULL, event_loop, NULL);
    }
    pthread_mutex_unlock(&ev.lock);
}

static void events_post(int id, const char *params)
{
    pthread_mutex_lock(&ev.lock);
    if (ev.running && ev.count < EVENT_QUEUE_SIZE) {
        int tail = (ev.head + ev.count++) % EVENT_QUEUE_SIZE;
        ev.queue[tail].id = id;
        strncpy(ev.queue[tail].params, params ? params : "", sizeof ev.queue[tail].params - 1);
        ev.queue[tail].params[sizeof ev.queue[tail].params - 1] = 0;
        pthread_cond_signal(&ev.wake);
    }
    pthread_mutex_unlock(&ev.lock);
}

/* Delivers what is queued, then ends the thread; the callback is not called after this returns,
 * unless it is called from the callback itself. */
static void events_stop(void)
{
    pthread_mutex_lock(&ev.lock);
    int was_running = ev.running;
    ev.running = 0;
    pthread_cond_signal(&ev.wake);
    pthread_mutex_unlock(&ev.lock);
    if (was_running) {
        if (pthread_equal(pthread_self(), ev.thread))
            pthread_detach(ev.thread);
        else
            pthread_join(ev.thread, NULL);
    }
}

/* Copies s into a caller's buffer of size n (n counts the terminating zero); returns the length. */
static unsigned copy_out(char *to, unsigned n, const char *s)
{
    if (to == NULL || n == 0)
        return 0;
    strncpy(to, s, n - 1);
    to[n - 1] = 0;
    return (unsigned)strlen(to);
}

#endif
