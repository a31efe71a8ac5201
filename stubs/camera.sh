#!/bin/sh
# Stand-in for a camera: this machine has none. OpenCV opens a picture or a clip at a device path
# as it would a camera, so, as root, this links the one named (stubs/camera.png when none is) as
# /dev/video0.
set -e
ln -sf "$(realpath "${1:-$(dirname "$0")/camera.png}")" /dev/video0
