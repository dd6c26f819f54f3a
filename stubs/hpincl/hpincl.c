/* Stand-in for hpincl.dll, the vendor's native endpoint server that 005_HooksService calls through
 * NetComLibrary.Library. Only the exports the service calls: CreateServer, AddEndpointManaged,
 * StartServer, StopServer, DestroyServer (cdecl, results as NetComLibrary.Library.NetComError).
 *
 * A started server listens on 127.0.0.1 at its port and answers one request a connection:
 *   request:  <endpoint name> TAB <parameter> LF
 *   answer:   OK TAB <the endpoint's string> LF   or   ERR TAB <error code> <reason> LF
 * Requests are answered one after the other on the server's own thread, which calls the
 * registered delegates. call-endpoint is a client for it.
 * Built by 005_HooksService/HooksService.csproj into libhpincl.so next to the service.
 */
#include <errno.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

enum { None = 0, SocketError = 1, UnknownEndpoint = 4, InvalidServerId = 5 };
enum { MaxServers = 16, MaxEndpoints = 32, MaxRequest = 65536 };

typedef char *(*endpoint_fn)(const char *param);

struct server {
    int used, fd, running;
    unsigned short port;
    pthread_t thread;
    int count;
    char *names[MaxEndpoints];
    endpoint_fn callbacks[MaxEndpoints];
};

static struct server servers[MaxServers];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static struct server *find(unsigned int id)
{
    return id >= 1 && id <= MaxServers && servers[id - 1].used ? &servers[id - 1] : NULL;
}

unsigned int CreateServer(unsigned short port)
{
    unsigned int id = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MaxServers && !id; i++) {
        if (!servers[i].used) {
            memset(&servers[i], 0, sizeof servers[i]);
            servers[i].used = 1;
            servers[i].fd = -1;
            servers[i].port = port;
            id = i + 1;
        }
    }
    pthread_mutex_unlock(&lock);
    return id;
}

int AddEndpointManaged(unsigned int id, const char *name, endpoint_fn callback)
{
    struct server *s = find(id);
    if (!s)
        return InvalidServerId;
    if (s->count == MaxEndpoints)
        return SocketError;
    s->names[s->count] = strdup(name);
    s->callbacks[s->count++] = callback;
    return None;
}

static void answer(struct server *s, int client)
{
    static char request[MaxRequest];
    size_t length = 0;
    ssize_t got;
    char *newline = NULL, *tab;
    while (!newline && length < sizeof request - 1) {
        got = recv(client, request + length, sizeof request - 1 - length, 0);
        if (got < 0 && errno == EINTR)
            continue;
        if (got <= 0)
            break;
        length += got;
        request[length] = 0;
        newline = strchr(request, '\n');
    }
    if (!newline)
        return;
    *newline = 0;
    tab = strchr(request, '\t');
    if (tab)
        *tab++ = 0;
    for (int i = 0; i < s->count; i++) {
        if (strcmp(s->names[i], request) == 0) {
            char *result = s->callbacks[i](tab ? tab : "");
            dprintf(client, "OK\t%s\n", result ? result : "");
            free(result);
            return;
        }
    }
    dprintf(client, "ERR\t%d unknown endpoint %s\n", UnknownEndpoint, request);
}

static void *serve(void *arg)
{
    struct server *s = arg;
    struct timeval timeout = { 10, 0 };
    int client;
    while ((client = accept(s->fd, NULL, NULL)) >= 0 || errno == EINTR) {
        if (client < 0)
            continue;
        setsockopt(client, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
        answer(s, client);
        close(client);
    }
    return NULL;
}

int StartServer(unsigned int id)
{
    struct server *s = find(id);
    struct sockaddr_in address = { .sin_family = AF_INET, .sin_addr.s_addr = htonl(INADDR_LOOPBACK) };
    int yes = 1;
    if (!s)
        return InvalidServerId;
    if (s->running)
        return None;
    address.sin_port = htons(s->port);
    s->fd = socket(AF_INET, SOCK_STREAM, 0);
    if (s->fd < 0)
        return SocketError;
    setsockopt(s->fd, SOL_SOCKET, SO_REUSEADDR, &yes, sizeof yes);
    if (bind(s->fd, (struct sockaddr *)&address, sizeof address) != 0 || listen(s->fd, 16) != 0
        || pthread_create(&s->thread, NULL, serve, s) != 0) {
        close(s->fd);
        s->fd = -1;
        return SocketError;
    }
    s->running = 1;
    return None;
}

int StopServer(unsigned int id)
{
    struct server *s = find(id);
    if (!s)
        return InvalidServerId;
    if (s->running) {
        shutdown(s->fd, SHUT_RDWR);
        pthread_join(s->thread, NULL);
        close(s->fd);
        s->fd = -1;
        s->running = 0;
    }
    return None;
}

int DestroyServer(unsigned int id)
{
    struct server *s = find(id);
    if (!s)
        return InvalidServerId;
    StopServer(id);
    for (int i = 0; i < s->count; i++)
        free(s->names[i]);
    pthread_mutex_lock(&lock);
    s->used = 0;
    pthread_mutex_unlock(&lock);
    return None;
}
