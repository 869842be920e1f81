# Stand-in for the wireless sensor: serves the skeletons of a recording (see README.md) as packed frames over TCP.
import socketserver
import struct
import sys
import threading

JOINTS_PER_USER = 20


def read_recording(path):
    frames = []
    with open(path) as recording:
        for line in recording:
            words = line.split()
            if not words or words[0].startswith('#'):
                continue
            if words[0] == 'frame':
                frames.append((int(words[1]), []))
            elif words[0] == 'user':
                frames[-1][1].append((int(words[1]), []))
            elif words[0] == 'joint':
                frames[-1][1][-1][1].append([float(word) for word in words[1:]])
    if not frames:
        raise ValueError(path + ' holds no frame')
    return frames


def pack_joint(joint):
    joint_type, x, y, z, proj_x, proj_y, confidence, qx, qy, qz, qw = joint
    return struct.pack('<B5hB4b', int(joint_type), round(x), round(y), round(z), round(proj_x * 8191),
                       round(proj_y * 8191), round(confidence * 255), *(round(q * 127) for q in (qx, qy, qz, qw)))


def pack_frame(timestamp, users):
    body = struct.pack('<BQB', 0, timestamp, len(users))
    for user_id, joints in users:
        joints = (joints or [[0] * 11])[:JOINTS_PER_USER]
        joints += [joints[-1]] * (JOINTS_PER_USER - len(joints))
        body += struct.pack('<B', user_id) + b''.join(pack_joint(joint) for joint in joints)
    return struct.pack('>iB', len(body), 2) + body


def receive(connection, size):
    data = b''
    while len(data) < size:
        chunk = connection.recv(size - len(data))
        if not chunk:
            raise ConnectionError('closed')
        data += chunk
    return data


class Updater(socketserver.BaseRequestHandler):
    def handle(self):
        self.request.recv(1)


class Stream(socketserver.BaseRequestHandler):
    def handle(self):
        frames = self.server.frames
        index = 0
        try:
            self.request.sendall(struct.pack('>i', 0))
            receive(self.request, 14)
            while True:
                if receive(self.request, 1) == b'\x04':
                    self.request.sendall(frames[index])
                    index = min(index + 1, len(frames) - 1)
        except OSError:
            pass


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    if len(sys.argv) < 2:
        sys.exit('usage: python3 sensor.py <recording> [address]')
    address = sys.argv[2] if len(sys.argv) > 2 else '127.0.0.1'
    stream = Server((address, 8049), Stream)
    stream.frames = [pack_frame(timestamp, users) for timestamp, users in read_recording(sys.argv[1])]
    updater = Server((address, 8050), Updater)
    threading.Thread(target=updater.serve_forever, daemon=True).start()
    print('serving', sys.argv[1], 'on', address, flush=True)
    stream.serve_forever()


if __name__ == '__main__':
    main()
