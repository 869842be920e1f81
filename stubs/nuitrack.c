/* Stand-in for the native tracking library: it tracks nothing and plays back a recording (see README.md). */
#define _GNU_SOURCE
#include <inttypes.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { SUCCESS = 0, EXCEPTION = 1, TERMINATE_EXCEPTION = 2, MODULE_NOT_INITIALIZED_EXCEPTION = 3, CONFIG_NOT_FOUND_EXCEPTION = 4 };
enum { ON_UPDATE, ON_NEW_USER, ON_LOST_USER, NUM_EVENTS };

#define NUM_JOINTS 25
#define MAX_CALLBACKS 16

typedef struct { float x, y, z; } Vector3;
typedef struct { int type; float confidence; Vector3 real; Vector3 proj; float orient[9]; } Joint;
typedef struct { int id; char recorded[NUM_JOINTS]; Joint joints[NUM_JOINTS]; } RecordedUser;
typedef struct { uint64_t timestamp; Vector3 floor, floorNormal; int numUsers; RecordedUser *users; } RecordedFrame;

typedef struct { int numUsers; RecordedUser *users; } SkeletonData;
typedef struct { int id; } User;
typedef struct { int rows, cols; uint64_t id, timestamp; uint16_t *data; Vector3 floor, floorNormal; int numUsers; User *users; } UserFrame;

typedef struct Module {
    int skeletal, generation;
    struct { uint64_t handle; void *fn; } callbacks[NUM_EVENTS][MAX_CALLBACKS];
    struct Module *next;
} Module;

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static int initialized, generation, cols, rows, numFrames, current;
static RecordedFrame *frames;
static Module *modules;
static uint64_t lastHandle;
static void (*issueCallback)(void *);

static void fillOrient(float x, float y, float z, float w, float *m)
{
    m[0] = w * w + x * x - y * y - z * z;
    m[1] = 2 * (x * y - w * z);
    m[2] = 2 * (x * z + w * y);
    m[3] = 2 * (x * y + w * z);
    m[4] = w * w - x * x + y * y - z * z;
    m[5] = 2 * (y * z - w * x);
    m[6] = 2 * (x * z - w * y);
    m[7] = 2 * (y * z + w * x);
    m[8] = w * w - x * x - y * y + z * z;
}

static int parseLine(char *line)
{
    char word[16];
    int offset = 0;
    if (sscanf(line, "%15s%n", word, &offset) != 1 || word[0] == '#')
        return 1;
    char *rest = line + offset;
    RecordedFrame *frame = numFrames ? &frames[numFrames - 1] : NULL;
    RecordedUser *user = frame && frame->numUsers ? &frame->users[frame->numUsers - 1] : NULL;
    if (!strcmp(word, "size"))
        return sscanf(rest, "%d %d", &cols, &rows) == 2 && cols >= 0 && rows >= 0;
    if (!strcmp(word, "frame")) {
        frames = realloc(frames, (numFrames + 1) * sizeof *frames);
        frame = memset(&frames[numFrames++], 0, sizeof *frame);
        return sscanf(rest, "%" SCNu64, &frame->timestamp) == 1;
    }
    if (!strcmp(word, "floor") && frame)
        return sscanf(rest, "%f %f %f %f %f %f", &frame->floor.x, &frame->floor.y, &frame->floor.z,
                      &frame->floorNormal.x, &frame->floorNormal.y, &frame->floorNormal.z) == 6;
    if (!strcmp(word, "user") && frame) {
        frame->users = realloc(frame->users, (frame->numUsers + 1) * sizeof *frame->users);
        user = memset(&frame->users[frame->numUsers++], 0, sizeof *user);
        for (int j = 0; j < NUM_JOINTS; ++j)
            user->joints[j].type = j;
        return sscanf(rest, "%d", &user->id) == 1;
    }
    if (!strcmp(word, "joint") && user) {
        Joint joint;
        float q[4];
        if (sscanf(rest, "%d %f %f %f %f %f %f %f %f %f %f", &joint.type, &joint.real.x, &joint.real.y, &joint.real.z,
                   &joint.proj.x, &joint.proj.y, &joint.confidence, &q[0], &q[1], &q[2], &q[3]) != 11
            || joint.type < 0 || joint.type >= NUM_JOINTS)
            return 0;
        joint.proj.z = joint.real.z;
        fillOrient(q[0], q[1], q[2], q[3], joint.orient);
        user->joints[joint.type] = joint;
        user->recorded[joint.type] = 1;
        return 1;
    }
    return 0;
}

static void freeRecording(void)
{
    for (int i = 0; i < numFrames; ++i)
        free(frames[i].users);
    free(frames);
    frames = NULL;
    numFrames = cols = rows = 0;
}

int nuitrack_InitializeFromConfig(const char *config)
{
    FILE *file = config ? fopen(config, "r") : NULL;
    if (!file)
        return CONFIG_NOT_FOUND_EXCEPTION;
    pthread_mutex_lock(&lock);
    freeRecording();
    char line[512];
    int ok = 1;
    while (ok && fgets(line, sizeof line, file))
        ok = parseLine(line);
    fclose(file);
    initialized = ok && numFrames > 0;
    if (!initialized)
        freeRecording();
    current = -1;
    generation++;
    pthread_mutex_unlock(&lock);
    return initialized ? SUCCESS : EXCEPTION;
}

int nuitrack_Run(void)
{
    return initialized ? SUCCESS : MODULE_NOT_INITIALIZED_EXCEPTION;
}

int nuitrack_Release(void)
{
    pthread_mutex_lock(&lock);
    freeRecording();
    initialized = 0;
    issueCallback = NULL;
    pthread_mutex_unlock(&lock);
    return SUCCESS;
}

void nuitrack_OnIssueTrackerUpdate(void (*callback)(void *))
{
    issueCallback = callback;
}

static int createModule(void **ptr, int skeletal)
{
    *ptr = NULL;
    if (!initialized)
        return MODULE_NOT_INITIALIZED_EXCEPTION;
    Module *module = calloc(1, sizeof *module);
    pthread_mutex_lock(&lock);
    module->skeletal = skeletal;
    module->generation = generation;
    module->next = modules;
    modules = module;
    pthread_mutex_unlock(&lock);
    *ptr = module;
    return SUCCESS;
}

static void destroyModule(Module *module)
{
    pthread_mutex_lock(&lock);
    for (Module **link = &modules; *link; link = &(*link)->next) {
        if (*link == module) {
            *link = module->next;
            free(module);
            break;
        }
    }
    pthread_mutex_unlock(&lock);
}

static uint64_t connectCallback(Module *module, int event, void *fn)
{
    uint64_t handle = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CALLBACKS && !handle; ++i) {
        if (!module->callbacks[event][i].fn) {
            module->callbacks[event][i].fn = fn;
            handle = module->callbacks[event][i].handle = ++lastHandle;
        }
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

static void disconnect(Module *module, int event, uint64_t handle)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CALLBACKS; ++i) {
        if (module->callbacks[event][i].fn && module->callbacks[event][i].handle == handle)
            module->callbacks[event][i].fn = NULL;
    }
    pthread_mutex_unlock(&lock);
}

static int hasUser(RecordedFrame *frame, int id)
{
    for (int i = 0; frame && i < frame->numUsers; ++i) {
        if (frame->users[i].id == id)
            return 1;
    }
    return 0;
}

static void *newSkeletonData(RecordedFrame *frame)
{
    SkeletonData *data = calloc(1, sizeof *data);
    data->numUsers = frame->numUsers;
    data->users = malloc(frame->numUsers * sizeof *data->users + 1);
    memcpy(data->users, frame->users, frame->numUsers * sizeof *data->users);
    return data;
}

static void *newUserFrame(RecordedFrame *frame)
{
    UserFrame *data = calloc(1, sizeof *data);
    data->rows = rows;
    data->cols = cols;
    data->id = current;
    data->timestamp = frame->timestamp;
    data->floor = frame->floor;
    data->floorNormal = frame->floorNormal;
    data->data = calloc((size_t)rows * cols + 1, sizeof *data->data);
    data->numUsers = frame->numUsers;
    data->users = calloc(frame->numUsers + 1, sizeof *data->users);
    for (int i = 0; i < frame->numUsers; ++i) {
        RecordedUser *user = &frame->users[i];
        float left = 1, right = 0, top = 1, bottom = 0;
        data->users[i].id = user->id;
        for (int j = 0; j < NUM_JOINTS; ++j) {
            if (!user->recorded[j])
                continue;
            left = user->joints[j].proj.x < left ? user->joints[j].proj.x : left;
            right = user->joints[j].proj.x > right ? user->joints[j].proj.x : right;
            top = user->joints[j].proj.y < top ? user->joints[j].proj.y : top;
            bottom = user->joints[j].proj.y > bottom ? user->joints[j].proj.y : bottom;
        }
        for (int row = (int)(top * rows); row <= (int)(bottom * rows) && row < rows; ++row) {
            for (int col = (int)(left * cols); col <= (int)(right * cols) && col < cols; ++col) {
                if (row >= 0 && col >= 0)
                    data->data[row * cols + col] = (uint16_t)user->id;
            }
        }
    }
    return data;
}

static void fire(Module *module, int event, void *arg, int id)
{
    for (int i = 0; i < MAX_CALLBACKS; ++i) {
        void *fn = module->callbacks[event][i].fn;
        if (!fn)
            continue;
        if (event == ON_UPDATE)
            ((void (*)(void *))fn)(module->skeletal ? newSkeletonData(arg) : newUserFrame(arg));
        else if (module->skeletal)
            ((void (*)(void *, int))fn)(module, id);
        else
            ((void (*)(int))fn)(id);
    }
}

int nuitrack_Update(void)
{
    if (!initialized)
        return MODULE_NOT_INITIALIZED_EXCEPTION;
    pthread_mutex_lock(&lock);
    RecordedFrame *before = current >= 0 ? &frames[current] : NULL;
    if (current < numFrames - 1)
        current++;
    RecordedFrame *now = &frames[current];
    for (Module *module = modules; module; module = module->next) {
        if (module->generation != generation)
            continue;
        for (int i = 0; i < now->numUsers; ++i) {
            if (!hasUser(before, now->users[i].id))
                fire(module, ON_NEW_USER, NULL, now->users[i].id);
        }
        for (int i = 0; before && i < before->numUsers; ++i) {
            if (!hasUser(now, before->users[i].id))
                fire(module, ON_LOST_USER, NULL, before->users[i].id);
        }
        fire(module, ON_UPDATE, now, 0);
    }
    void (*callback)(void *) = issueCallback;
    pthread_mutex_unlock(&lock);
    if (callback)
        callback(NULL);
    return SUCCESS;
}

int nuitrack_CreateSkeletonTracker(void **ptr) { return createModule(ptr, 1); }
void nuitrack_DestroySkeletonTracker(void *ptr) { destroyModule(ptr); }
uint64_t nuitrack_OnNewUser(void *ptr, void *fn) { return connectCallback(ptr, ON_NEW_USER, fn); }
uint64_t nuitrack_OnLostUser(void *ptr, void *fn) { return connectCallback(ptr, ON_LOST_USER, fn); }
uint64_t nuitrack_OnSkeletonUpdate(void *ptr, void *fn) { return connectCallback(ptr, ON_UPDATE, fn); }
void nuitrack_OnNewUserDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_NEW_USER, handle); }
void nuitrack_OnLostUserDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_LOST_USER, handle); }
void nuitrack_OnSkeletonUpdateDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_UPDATE, handle); }

int nuitrack_CreateUserTracker(void **ptr) { return createModule(ptr, 0); }
void nuitrack_DestroyUserTracker(void *ptr) { destroyModule(ptr); }
uint64_t nuitrack_UserTrackerOnNewUser(void *ptr, void *fn) { return connectCallback(ptr, ON_NEW_USER, fn); }
uint64_t nuitrack_UserTrackerOnLostUser(void *ptr, void *fn) { return connectCallback(ptr, ON_LOST_USER, fn); }
uint64_t nuitrack_OnUserTrackerUpdate(void *ptr, void *fn) { return connectCallback(ptr, ON_UPDATE, fn); }
void nuitrack_UserTrackerOnNewUserDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_NEW_USER, handle); }
void nuitrack_UserTrackerOnLostUserDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_LOST_USER, handle); }
void nuitrack_OnUserTrackerUpdateDisconnect(void *ptr, uint64_t handle) { disconnect(ptr, ON_UPDATE, handle); }

int nuitrack_GetNumUsers(SkeletonData *data) { return data->numUsers; }
int nuitrack_GetSkeletonID(SkeletonData *data, int index) { return data->users[index].id; }
void nuitrack_GetSkeletonJoint(SkeletonData *data, int index, int type, Joint *joint) { *joint = data->users[index].joints[type]; }

void nuitrack_DestroySkeletonTrackerData(SkeletonData *data)
{
    if (data)
        free(data->users);
    free(data);
}

int nuitrack_GetUserFrameRows(UserFrame *data) { return data->rows; }
int nuitrack_GetUserFrameCols(UserFrame *data) { return data->cols; }
uint64_t nuitrack_GetUserFrameID(UserFrame *data) { return data->id; }
uint64_t nuitrack_GetUserFrameTimestamp(UserFrame *data) { return data->timestamp; }
uint16_t *nuitrack_GetUserFrameData(UserFrame *data) { return data->data; }
void nuitrack_GetUserFrameFloor(UserFrame *data, Vector3 *floor) { *floor = data->floor; }
void nuitrack_GetUserFrameFloorNormal(UserFrame *data, Vector3 *normal) { *normal = data->floorNormal; }
int nuitrack_GetUserFrameNumUsers(UserFrame *data) { return data->numUsers; }
void nuitrack_GetUserFrameUser(UserFrame *data, int index, User *user) { *user = data->users[index]; }

void nuitrack_DestroyUserTrackerData(UserFrame *data)
{
    if (data) {
        free(data->data);
        free(data->users);
    }
    free(data);
}
